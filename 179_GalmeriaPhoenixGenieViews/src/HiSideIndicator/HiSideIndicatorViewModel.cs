/*
 * Supplies an instrument image and a connected flag for the single side held in Side. The image is
 * fetched from the image manager for a session id. Most session events are ignored unless their
 * session id is among the active temporary sessions owned by FriendlyTemporarySessionOwners, and
 * several handlers instead reload from the first such active session. IsConnected is recomputed
 * from the connected-sides service at Initialize and from each ConnectedSidesChangedEvent.
 * Handlers read Side and the owner list when an event arrives, so both should be set before
 * Initialize.
 */
namespace Galmeria.Phoenix.GenieViews.HiSideIndicator
{
    #region Using Directives

    using Application.ApplicationCore;
    using Application.BusinessTierFacade;
    using ApplicationService.LoggingService;
    using BusinessLogic.InstrumentSelectionManager;
    using CommonUI;
    using CommonUI.Support;
    using Composition;
    using InstrumentImage;
    using System;
    using System.Linq;

    #endregion

    /// <summary>
    ///     This ViewModel provides commands and data for facilitating the selection of devices
    /// </summary>
    [Export(typeof(HiSideIndicatorViewModel), IsSingleton = false)]
    public class HiSideIndicatorViewModel : PhoenixViewModelBase, ILoggable
    {
        #region Fields

        /// <summary>
        /// Initialize consults it, so an image is loaded at startup only while the application is
        /// running.
        /// </summary>
        private readonly Lazy<IApplicationStatusController> applicationStatusController;

        /// <summary>
        /// Supplies the connected sides, read once in Initialize; later changes arrive through
        /// ConnectedSidesChangedEvent instead.
        /// </summary>
        private readonly Lazy<IKnowConnectedSides> connectedSidesInfo;

        private readonly Lazy<ICROSSupport> crosSupport;

        private readonly Lazy<ITemporarySessionManager> temporarySessionManager;
        /// <summary>
        /// Optional; when it is not supplied, Logging returns null.
        /// </summary>
        private readonly Lazy<ILogging<InstrumentImageViewModel>> logging;

        #endregion

        #region Properties

        protected Lazy<IInstrumentSelectionManager> InstrumentSelectionManager { get; }

        protected Lazy<IInstrumentImageManager> ImageManager { get; }

        /// <summary>
        ///     Gets or sets the side
        /// </summary>
        public StrictSide Side { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether to show the right/left side indicator
        /// </summary>
        public bool ShowSideIndicator { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating Might-Dependent instrument image.
        /// </summary>
        public HiSideIndicatorConfigurationId ConfigurationId { get; set; }

        /// <summary>
        ///     Gets or sets the HI-side indicatorControl' size
        /// </summary>
        public HiSideIndicatorSize HiSideIndicatorSize { get; set; }

        /// <summary>
        ///     Gets the image of the instrument/icon for the associated side
        /// </summary>
        public Object Image
        {
            get { return GetBackingValue<Object>(); }

            set { SetBackingValue(value); }
        }

        /// <summary>
        ///     Gets a value indicating if the side is connected with a instrument or not
        /// </summary>
        public Boolean IsConnected
        {
            // True when Side is among the connected sides last reported; the constructor starts it
            // at false.
            get { return GetBackingValue<Boolean>(); }

            set { SetBackingValue(value); }
        }

        public ILogging Logging => logging?.Value;

        #endregion

        /// <summary>
        /// Defaults to the Acoustics common owner. Every session filter and first-active-session
        /// lookup uses this array, and ChangeFittingSessionOwner may replace it.
        /// </summary>
        protected TemporarySessionOwner[] FriendlyTemporarySessionOwners = { TemporarySessionOwner.CommonOwners.Acoustics };


        /// <summary>
        ///     Initializes a new instance of the HiSideIndicatorViewModel class
        /// </summary>
        /// <param name="instrumentSelectionManager"></param>
        /// <param name="imageManager"></param>
        /// <param name="applicationStatusController"></param>
        /// <param name="connectedSidesInfo"></param>
        /// <param name="crosSupport"></param>
        /// <param name="temporarySessionManager"></param>
        /// <param name="viewModelSupport"></param>
        /// <param name="logging">Log</param>
        [ImportingConstructor]
        public HiSideIndicatorViewModel(Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
            Lazy<IInstrumentImageManager> imageManager, Lazy<IApplicationStatusController> applicationStatusController,
            Lazy<IKnowConnectedSides> connectedSidesInfo, Lazy<ICROSSupport> crosSupport,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            IViewModelSupport viewModelSupport,
            [Instance(IsOptional = true)] Lazy<ILogging<InstrumentImageViewModel>> logging = null) :
            base(viewModelSupport)
        {
            this.logging = logging;
            InstrumentSelectionManager = instrumentSelectionManager;
            ImageManager = imageManager;
            this.applicationStatusController = applicationStatusController;
            this.connectedSidesInfo = connectedSidesInfo;
            this.crosSupport = crosSupport;
            this.temporarySessionManager = temporarySessionManager;
            // Sets the backing value explicitly, so IsConnected reads false until
            // RefreshConnectStatus runs in Initialize.
            IsConnected = false;
        }

        /// <summary>
        /// Replaces the owner list with a single owner, and a null owner leaves the current list
        /// untouched. The image is not reloaded here, so only Initialize and handlers that run
        /// afterwards see the new owner.
        /// </summary>
        public void ChangeFittingSessionOwner(TemporarySessionOwner tempSessionOwner)
        {
            // The TemporarySessionOwner instance passed in must be the same as the one used by the caller of TemporarySessionManager.StartSession
            if (tempSessionOwner != null)
            {
                FriendlyTemporarySessionOwners = new[] { tempSessionOwner };
            }
        }

        public override void Initialize()
        {
            base.Initialize();

            // While the application is not running, no image is requested and Image keeps its
            // previous value; the connection status is refreshed in either case.
            if (applicationStatusController.Value.IsRunning)
            {
                UpdateInstrumentImage(temporarySessionManager.Value.GetFirstActiveSession(FriendlyTemporarySessionOwners));
            }
            RefreshConnectStatus();
        }

        private void RefreshConnectStatus()
        {
            UpdateStatus(connectedSidesInfo.Value.ConnectedSides);
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            SubscribeToEvent<SelectionChangedEvent>(OnSelectionChanged);
            SubscribeToEvent<SessionDataLoadedEvent>(OnSessionDataLoaded);
            SubscribeToEvent<TemporarySessionStartedEvent>(OnTemporarySessionStarted);
            SubscribeToEvent<TemporarySessionEndedEvent>(OnTemporarySessionEnded);
            SubscribeToEvent<SessionDataChangedEvent>(OnSessionDataChanged);
            SubscribeToEvent<AcousticsChangedEvent>(OnAcousticsChanged);
            SubscribeToEvent<UserFlowReadyEvent>(OnUserFlowReady);
            SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
            SubscribeToEvent<IsCrosSelectedChangedEvent>(OnIsCrosSelectedChanged);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            UnsubscribeFromEvent<SelectionChangedEvent>(OnSelectionChanged);
            UnsubscribeFromEvent<SessionDataLoadedEvent>(OnSessionDataLoaded);
            UnsubscribeFromEvent<TemporarySessionStartedEvent>(OnTemporarySessionStarted);
            UnsubscribeFromEvent<TemporarySessionEndedEvent>(OnTemporarySessionEnded);
            UnsubscribeFromEvent<SessionDataChangedEvent>(OnSessionDataChanged);
            UnsubscribeFromEvent<AcousticsChangedEvent>(OnAcousticsChanged);
            UnsubscribeFromEvent<UserFlowReadyEvent>(OnUserFlowReady);
            UnsubscribeFromEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
            UnsubscribeFromEvent<IsCrosSelectedChangedEvent>(OnIsCrosSelectedChanged);
        }

        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            // The base handler runs first. The image is then reloaded only for a session owned by
            // one of the friendly owners, so a session started by any other owner is ignored.
            base.OnInstrumentSettingsRequerySuggested(eventData);

            // Update check on all active sessions, in case a different ViewModelscope has a different session.
            if (temporarySessionManager.Value.GetActiveSessionIds(FriendlyTemporarySessionOwners).Contains(eventData.FittingSessionId))
            {
                UpdateInstrumentImage(eventData.FittingSessionId);
            }
        }

        private void OnUserFlowReady(UserFlowReadyEvent obj)
        {
            // Unlike the id-based handlers, user-flow readiness and session start or end reload
            // from the first active friendly session, whatever session the event names.
            UpdateInstrumentImage(temporarySessionManager.Value.GetFirstActiveSession(FriendlyTemporarySessionOwners));
        }

        private void OnAcousticsChanged(AcousticsChangedEvent e)
        {
            // Acoustics changes apply only when the session is friendly and the event's side
            // equals this Side; a change for the other side leaves this image alone.
            if (temporarySessionManager.Value.GetActiveSessionIds(FriendlyTemporarySessionOwners).Contains(e.FittingSessionId) && e.Side == Side)
            {
                UpdateInstrumentImage(e.FittingSessionId);
            }
        }

        private void OnTemporarySessionEnded(TemporarySessionEndedEvent e)
        {
            // After a session ends, the first remaining active friendly session determines the
            // image; whatever GetFirstActiveSession returns when none remain is passed straight to
            // the image manager.
            UpdateInstrumentImage(temporarySessionManager.Value.GetFirstActiveSession(FriendlyTemporarySessionOwners));
        }

        private void OnTemporarySessionStarted(TemporarySessionStartedEvent e)
        {
            UpdateInstrumentImage(temporarySessionManager.Value.GetFirstActiveSession(FriendlyTemporarySessionOwners));
        }

        private void OnSessionDataChanged(SessionDataChangedEvent e)
        {
            // The event's SessionId only gates the update. The image is then loaded for the first
            // active friendly session, which may differ from that id when several sessions are
            // active.
            if (temporarySessionManager.Value.GetActiveSessionIds(FriendlyTemporarySessionOwners).Contains(e.SessionId))
            {
                UpdateInstrumentImage(temporarySessionManager.Value.GetFirstActiveSession(FriendlyTemporarySessionOwners));
            }
        }

        private void OnSessionDataLoaded(SessionDataLoadedEvent e)
        {
            // Update check on all active sessions, in case a different ViewModelscope has a different session.
            if (temporarySessionManager.Value.GetActiveSessionIds(FriendlyTemporarySessionOwners).Contains(e.FittingSessionId))
            {
                UpdateInstrumentImage(e.FittingSessionId);
            }
        }

        private void OnSelectionChanged(SelectionChangedEvent e)
        {
            if (temporarySessionManager.Value.GetActiveSessionIds(FriendlyTemporarySessionOwners).Contains(e.FittingSessionId))
            {
                UpdateInstrumentImage(e.FittingSessionId);
            }
        }

        /// <summary>
        /// Every image update goes through this virtual method, so an override changes the
        /// behaviour of all handlers at once. crosSupport?.Value passes null when no CROS support
        /// Lazy was given.
        /// </summary>
        protected virtual void UpdateInstrumentImage(string sessionId)
        {
            Image = ImageManager.Value.GetSessionInstrumentImage(sessionId, Side, crosSupport?.Value);
        }

        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            // NewSides replaces the earlier status outright; nothing is kept between calls.
            UpdateStatus(e.NewSides);
        }

        private void UpdateStatus(System.Collections.Generic.IEnumerable<StrictSide> connectedSides)
        {
            // IsConnected is true only if Side appears in the sequence. If the sequence holds only
            // the other side, IsConnected becomes false, and an empty sequence also gives false.
            IsConnected = connectedSides.Contains(Side);
        }
        
        /// <summary>
        ///     Handle the IsCrosSelectedChangedEvent by updating the instrument image for the event's fitting session
        /// </summary>
        /// <param name="e">The IsCrosSelectedChangedEvent instance</param>
        private void OnIsCrosSelectedChanged(IsCrosSelectedChangedEvent e)
        {
            // No session filter applies here, so any CROS selection change reloads the image for
            // the event's session. A performance sensor times the reload and is disposed at the
            // end of the using block.
            using (this.Log().CreatePerformanceSensor("EventHandler", "IsCrosSelectedChangedEvent+InstrumentImageViewModel"))
            {
                UpdateInstrumentImage(e.FittingSessionId);
            }
        }
    }
}
