using System;
using System.Collections.Generic;
using System.Linq;
// using Syrora.MpConfig.Contracts;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.DataTypes.FittingFlow;

namespace Galmeria.Phoenix.GenieViews.InstrumentImage
{
    /// <summary>
    /// View model for the instrument image view.
    /// </summary>
    [Export(typeof(InstrumentImageViewModel), IsSingleton = false)]
    public class InstrumentImageViewModel : PhoenixViewModelBase, ILoggable
    {
        /// <summary>
        /// The application status controller.
        /// </summary>
        private readonly Lazy<IApplicationStatusController> _applicationStatusController;

        /// <summary>
        /// The connected sides informant.
        /// </summary>
        private readonly Lazy<IKnowConnectedSides> _connectedSidesInfo;

        /// <summary>
        /// The CROS support.
        /// </summary>
        private readonly Lazy<ICROSSupport> _crosSupport;

        /// <summary>
        /// The temporary session manager.
        /// </summary>
        private readonly Lazy<ITemporarySessionManager> _temporarySessionManager;

        /// <summary>
        /// The application logging
        /// </summary>
        private readonly Lazy<ILogging<InstrumentImageViewModel>> _logging;

        /// <summary>
        /// Gets the instrument selection manager.
        /// </summary>
        /// <value>
        /// The instrument selection manager.
        /// </value>
        protected Lazy<IInstrumentSelectionManager> InstrumentSelectionManager { get; }

        /// <summary>
        /// Gets the image manager.
        /// </summary>
        /// <value>
        /// The image manager.
        /// </value>
        protected Lazy<IInstrumentImageManager> ImageManager { get; }

        /// <summary>
        /// Gets the application logging.
        /// </summary>
        public ILogging Logging => _logging?.Value;

        /// <summary>
        /// The friendly temporary session owners.
        /// </summary>
        protected TemporarySessionOwner[] FriendlyTemporarySessionOwners = { TemporarySessionOwner.CommonOwners.Acoustics };

        /// <summary>
        /// Initializes a new instance of the <see cref="InstrumentImageViewModel"/> class.
        /// </summary>
        /// <param name="instrumentSelectionManager">The instrument selection manager.</param>
        /// <param name="imageManager">The image manager.</param>
        /// <param name="applicationStatusController">The application status controller.</param>
        /// <param name="connectedSidesInfo">The connected sides informant.</param>
        /// <param name="crosSupport">The CROS support.</param>
        /// <param name="temporarySessionManager">The temporary session manager.</param>
        /// <param name="viewModelSupport">The view model support.</param>
        /// <param name="logging">Optional injected logging</param>
        [ImportingConstructor]
        public InstrumentImageViewModel(Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
                                        Lazy<IInstrumentImageManager> imageManager,
                                        Lazy<IApplicationStatusController> applicationStatusController,
                                        Lazy<IKnowConnectedSides> connectedSidesInfo,
                                        Lazy<ICROSSupport> crosSupport,
                                        Lazy<ITemporarySessionManager> temporarySessionManager,
                                        IViewModelSupport viewModelSupport,
                                        [Instance(IsOptional = true)]
                                        Lazy<ILogging<InstrumentImageViewModel>> logging = null)
            : base(viewModelSupport)
        {
            // Logging is an optional import, so this field may be null; the Logging property uses
            // a null-conditional access and yields null in that case.
            _logging = logging;
            InstrumentSelectionManager = instrumentSelectionManager;
            ImageManager = imageManager;
            this._applicationStatusController = applicationStatusController;
            this._connectedSidesInfo = connectedSidesInfo;
            this._crosSupport = crosSupport;
            this._temporarySessionManager = temporarySessionManager;

            // Starts as not connected so the view shows a disconnected side until Initialize or a
            // ConnectedSidesChangedEvent supplies the real connected sides.
            IsConnected = false;
        }

        /// <summary>
        /// Gets or sets the side.
        /// </summary>
        /// <value>
        /// The side.
        /// </value>
        public StrictSide Side { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [show side indicator].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show side indicator]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowSideIndicator { get; set; }

        /// <summary>
        /// Gets or sets the configuration identifier.
        /// </summary>
        /// <value>
        /// The configuration identifier.
        /// </value>
        public string ConfigurationId { get; set; }

        /// <summary>
        /// Gets or sets the image.
        /// </summary>
        /// <value>
        /// The image.
        /// </value>
        public object Image
        {
            get
            {
                return GetBackingValue<object>();
            }

            set
            {
                SetBackingValue(value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is connected.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is connected; otherwise, <c>false</c>.
        /// </value>
        public bool IsConnected
        {
            get
            {
                return GetBackingValue<bool>();
            }

            set
            {
                SetBackingValue(value);
            }
        }

        /// <summary>
        /// Changes the fitting session owner.
        /// </summary>
        /// <param name="tempSessionOwner">The temp session owner.</param>
        public void ChangeFittingSessionOwner(TemporarySessionOwner tempSessionOwner)
        {
            // A null owner is ignored, so the default Acoustics owner or the last non-null owner
            // stays in effect. Otherwise the array is replaced, not appended to, so only one owner
            // is friendly at a time.
            if (tempSessionOwner != null)
            {
                FriendlyTemporarySessionOwners = new[] { tempSessionOwner };
            }
        }

        /// <summary>
        /// Initializes the view model.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // The image is loaded only while the application is running. If it is not, Image stays
            // unset until a later session, selection or user-flow event triggers an update.
            if (_applicationStatusController.Value.IsRunning)
            {
                // Init image
                UpdateInstrumentImage(_temporarySessionManager.Value.GetFirstActiveSession(FriendlyTemporarySessionOwners));
            }

            // Init connect status
            RefreshConnectStatus();
        }

        /// <summary>
        /// Refreshes the connect status.
        /// </summary>
        private void RefreshConnectStatus()
        {
            // Connected sides are read directly here because the ConnectedSidesChangedEvent
            // handler only sees changes that happen after subscription.
            UpdateStatus(_connectedSidesInfo.Value.ConnectedSides);
        }

        /// <summary>
        /// Subscribes to events.
        /// </summary>
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            // Every subscription here must have a matching unsubscribe in UnsubscribeFromEvents,
            // with the same handler, or the event source keeps a reference to this view model
            // after it is torn down.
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

        /// <summary>
        /// Unsubscribes from events.
        /// </summary>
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

        /// <summary>
        /// Called when instrument settings requery suggested.
        /// </summary>
        /// <param name="eventData">The event data.</param>
        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            base.OnInstrumentSettingsRequerySuggested(eventData);

            // If session exists, update image
            if (_temporarySessionManager.Value.GetActiveSessionIds(FriendlyTemporarySessionOwners).Contains(eventData.FittingSessionId))
            {
                UpdateInstrumentImage(eventData.FittingSessionId);
            }
        }

        /// <summary>
        /// Called when [user flow ready].
        /// </summary>
        /// <param name="obj">The object.</param>
        private void OnUserFlowReady(UserFlowReadyEvent obj)
        {
            UpdateInstrumentImage(_temporarySessionManager.Value.GetFirstActiveSession(FriendlyTemporarySessionOwners));
        }

        /// <summary>
        /// Called when acoustics changed.
        /// </summary>
        /// <param name="e">The <see cref="AcousticsChangedEvent"/> instance containing the event data.</param>
        private void OnAcousticsChanged(AcousticsChangedEvent e)
        {
            // Both conditions must hold. The session must belong to a friendly owner, and the
            // acoustics change must be for this view's side. A change on the other ear leaves this
            // image untouched.
            if (_temporarySessionManager.Value.GetActiveSessionIds(FriendlyTemporarySessionOwners).Contains(e.FittingSessionId) &&
                e.Side == Side)
            {
                UpdateInstrumentImage(e.FittingSessionId);
            }
        }

        /// <summary>
        /// Called when temporary session ended.
        /// </summary>
        /// <param name="e">The <see cref="TemporarySessionEndedEvent"/> instance containing the event data.</param>
        private void OnTemporarySessionEnded(TemporarySessionEndedEvent e)
        {
            // The ended session may have been the one shown, so the image is rebuilt from
            // whichever friendly session is now first active, which may differ from the one in the
            // event.
            UpdateInstrumentImage(_temporarySessionManager.Value.GetFirstActiveSession(FriendlyTemporarySessionOwners));
        }

        /// <summary>
        /// Called when temporary session started.
        /// </summary>
        /// <param name="e">The <see cref="TemporarySessionStartedEvent"/> instance containing the event data.</param>
        private void OnTemporarySessionStarted(TemporarySessionStartedEvent e)
        {
            UpdateInstrumentImage(_temporarySessionManager.Value.GetFirstActiveSession(FriendlyTemporarySessionOwners));
        }

        /// <summary>
        /// Called when session data changed.
        /// </summary>
        /// <param name="e">The <see cref="SessionDataChangedEvent"/> instance containing the event data.</param>
        private void OnSessionDataChanged(SessionDataChangedEvent e)
        {
            // Update image when input mode changes
            if (_temporarySessionManager.Value.GetActiveSessionIds(FriendlyTemporarySessionOwners).Contains(e.SessionId))
            {
                // The event's session is used only as a filter; the image is built from the first
                // active friendly session, which can be a different one when more than one is
                // active.
                UpdateInstrumentImage(_temporarySessionManager.Value.GetFirstActiveSession(FriendlyTemporarySessionOwners));
            }
        }

        /// <summary>
        /// Called when session data loaded.
        /// </summary>
        /// <param name="e">The <see cref="SessionDataLoadedEvent"/> instance containing the event data.</param>
        private void OnSessionDataLoaded(SessionDataLoadedEvent e)
        {
            // If session exists, update image
            if (_temporarySessionManager.Value.GetActiveSessionIds(FriendlyTemporarySessionOwners).Contains(e.FittingSessionId))
            {
                UpdateInstrumentImage(e.FittingSessionId);
            }
        }

        /// <summary>
        /// Called when selection changed.
        /// </summary>
        /// <param name="e">The <see cref="SelectionChangedEvent"/> instance containing the event data.</param>
        private void OnSelectionChanged(SelectionChangedEvent e)
        {
            if (_temporarySessionManager.Value.GetActiveSessionIds(FriendlyTemporarySessionOwners).Contains(e.FittingSessionId))
            {
                UpdateInstrumentImage(e.FittingSessionId);
            }
        }

        /// <summary>
        /// Updates the instrument image.
        /// </summary>
        protected virtual void UpdateInstrumentImage(string sessionId)
        {
            // Get image
            Image = ImageManager.Value.GetSessionInstrumentImage(sessionId, Side, _crosSupport?.Value);
        }

        /// <summary>
        /// Called when connected sides changed.
        /// </summary>
        /// <param name="e">The <see cref="ConnectedSidesChangedEvent"/> instance containing the event data.</param>
        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            UpdateStatus(e.NewSides);
        }

        /// <summary>
        /// Updates the status.
        /// </summary>
        private void UpdateStatus(IEnumerable<StrictSide> connectedSides)
        {
            // Side is compared against the whole set, so a Side set after construction takes
            // effect only on the next status update.
            IsConnected = connectedSides.Contains(Side);
        }

        /// <summary>
        /// Called when Is CROS selected changed.
        /// </summary>
        /// <param name="e">The <see cref="IsCrosSelectedChangedEvent"/> instance containing the event data.</param>
        private void OnIsCrosSelectedChanged(IsCrosSelectedChangedEvent e)
        {
            // The performance sensor is disposed at the end of the using block, so it times only
            // the image update below. Unlike the other handlers, this one does not check that the
            // session belongs to a friendly owner.
            using (this.Log().CreatePerformanceSensor("EventHandler",
                                                      $"{nameof(IsCrosSelectedChangedEvent)}+{nameof(InstrumentImageViewModel)}"))
            {
                UpdateInstrumentImage(e.FittingSessionId);
            }
        }
    }
}
