namespace Galmeria.Phoenix.CommonUI.Support
{
    using System;

    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.BusinessLogic;
    using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
    using Galmeria.Phoenix.BusinessLogic.Office;
    using Galmeria.Phoenix.BusinessLogic.SessionManager;
    using Galmeria.Phoenix.Composition;

    /// <summary>
    /// The fitting support.
    /// </summary>
    [Export(typeof(IFittingSupport), typeof(IProvideFittingSession), typeof(IPhoenixModule), IsSingleton = true)]
    internal class FittingSupport : Module, IFittingSupport, IProvideFittingSession, ILoggable
    {
        /// <summary>
        /// The fitting context controll.
        /// </summary>
        private readonly Lazy<IFittingContextController> fittingContextController;

        /// <summary>
        /// The office client manager.
        /// </summary>
        private readonly Lazy<IOfficeClientManager> officeClientManager;

        /// <summary>
        /// The user manager.
        /// </summary>
        private readonly Lazy<IOfficeUserManager> userManager;

        /// <summary>
        /// The session manager.
        /// </summary>
        private readonly Lazy<ISessionManager> sessionManager;

        /// <summary>
        /// The selection manager.
        /// </summary>
        private readonly Lazy<IInstrumentSelectionManager> selectionManager;

        /// <summary>
        /// The logging.
        /// </summary>
        private readonly Lazy<ILogging<FittingSupport>> logging;

        /// <summary>
        /// Initializes a new instance of the <see cref="FittingSupport"/> class.
        /// </summary>
        /// <param name="fittingContextController">
        /// The fitting context controller.
        /// </param>
        /// <param name="officeClientManager">
        /// The office client manager.
        /// </param>
        /// <param name="userManager">
        /// The user Manager.
        /// </param>
        /// <param name="sessionManager">
        /// The session manager.
        /// </param>
        /// <param name="selectionManager">
        /// The selection manager.
        /// </param>
        /// <param name="moduleSupport">
        /// The module support.
        /// </param>
        /// <param name="logging">
        /// The logging.
        /// </param>
        [ImportingConstructor]
        public FittingSupport(
            Lazy<IFittingContextController> fittingContextController,
            Lazy<IOfficeClientManager> officeClientManager,
            Lazy<IOfficeUserManager> userManager,
            Lazy<ISessionManager> sessionManager,
            Lazy<IInstrumentSelectionManager> selectionManager,
            IModuleSupport moduleSupport,
            [Instance(IsOptional = true)] Lazy<ILogging<FittingSupport>> logging = null)
            : base(moduleSupport)
        {
            this.logging = logging;
            this.fittingContextController = fittingContextController;
            this.officeClientManager = officeClientManager;
            this.userManager = userManager;
            this.sessionManager = sessionManager;
            this.selectionManager = selectionManager;
        }

        /// <summary>
        /// Gets the logging.
        /// </summary>
        public ILogging Logging
        {
            get
            {
                return this.logging?.Value;
            }
        }

        /// <summary>
        /// Gets the connection.
        /// </summary>
        public OfficeConnectionKey Connection
        {
            get
            {
                return this.fittingContextController.Value.GetCurrentContext().OfficeConnection;
            }
        }

        /// <summary>
        /// Gets the session id.
        /// </summary>
        public string SessionId
        {
            get
            {
                var currentSessionId = this.fittingContextController.Value.GetCurrentContext().FittingSessionId;
                // Stands in "blank" when the context has no real session id. The event handlers
                // compare this value with incoming session ids, so those comparisons never have a
                // null or empty id on this side.
                return !string.IsNullOrWhiteSpace(currentSessionId) ? currentSessionId : "blank";
            }
        }

        /// <summary>
        /// Gets or sets Client id.
        /// </summary>
        public OfficeClientId ClientId
        {
            get
            {
                return this.fittingContextController.Value.GetCurrentContext().ClientId;
            }

            set
            {
                // The context is updated before the office manager, and this happens even for
                // null, so clearing the client still resets the context. Only a non-null id is
                // passed on to SetActiveClient.
                this.fittingContextController.Value.SetNewContext(this.fittingContextController.Value.GetCurrentContext().WithClientId(value));
                if (value != null)
                {
                    this.officeClientManager.Value.SetActiveClient(value);
                }
            }
        }

        /// <summary>
        /// Gets the Active user.
        /// </summary>
        public string ActiveUserName
        {
            get
            {
                var activeUser = this.userManager.Value.GetActiveUser(this.Connection)?.Name;

                // in standalone mode remove the PC name. The format is usually PCNAME\UserName
                if (activeUser != null && this.EvaluateCondition("IsStandalone", false))
                {
                    // LastIndexOf is used so that only the text after the final backslash is kept.
                    // For example, "PC\dom\ann" becomes "ann". A name with no backslash is
                    // returned unchanged.
                    var backslashPosition = activeUser.LastIndexOf("\\", StringComparison.OrdinalIgnoreCase);
                    if (backslashPosition >= 0)
                    {
                        activeUser = activeUser.Substring(backslashPosition + 1);
                    }
                }

                return activeUser;
            }
        }

        /// <summary>
        /// Gets a value indicating whether currently in fine tuning mode or not.
        /// </summary>
        public bool IsInFineTuning { get; private set; }

        /// <summary>
        /// The initialize.
        /// </summary>
        public override void Initialize()
        {
            this.SubscribeToEvent<UserFlowReadyEvent>(this.OnUserFlowReady);
            this.SubscribeToEvent<FittingContextChangedEvent>(this.OnFittingContextChanged);
            this.SubscribeToEvent<SessionDataLoadedEvent>(this.OnSessionDataLoaded);
            this.SubscribeToEvent<SessionDataChangedEvent>(this.OnSessionDataChanged);
            this.SubscribeToEvent<SelectionChangedEvent>(this.OnSelectionChanged);
            this.SubscribeToEvent<InstrumentSettingsRequerySuggestedEvent>(this.OnInstrumentSettingsRequerySuggested);
            this.SubscribeToEvent<ConnectedSidesChangedEvent>(this.OnConnectedSidesChanged);
            this.SubscribeToEvent<NewFittingStartedEvent>(this.OnNewFittingStarted);
        }

        /// <summary>
        /// The on user flow ready.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        private void OnUserFlowReady(UserFlowReadyEvent e)
        {
            using (this.Logger().CreatePerformanceSensor(SensorCategory.EventHandler.ToString(), string.Join("+", typeof(UserFlowReadyEvent).Name, this.GetType().Name)))
            {
                if (!e.IsReady)
                {
                    // A not-ready notification keeps this subscription alive, so a later ready
                    // event is still handled.
                    return;
                }

                // After the first ready event the subscription is dropped, so the initial
                // fine-tuning evaluation runs only once. After that, the session and selection
                // events keep the flag up to date.
                this.UnsubscribeFromEvent<UserFlowReadyEvent>(this.OnUserFlowReady);

                this.UpdateIsInFineTuning();
            }
        }

        /// <summary>
        /// The on fitting context changed.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        private void OnFittingContextChanged(FittingContextChangedEvent e)
        {
            // Events for other sessions are ignored, because the flag describes only the current
            // session.
            if (e.Context.FittingSessionId == this.SessionId)
            {
                this.UpdateIsInFineTuning();
            }
        }

        /// <summary>
        /// The on session data loaded.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        private void OnSessionDataLoaded(SessionDataLoadedEvent e)
        {
            if (e.FittingSessionId == this.SessionId)
            {
                this.UpdateIsInFineTuning();
            }
        }

        /// <summary>
        /// The on session data changed.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        private void OnSessionDataChanged(SessionDataChangedEvent e)
        {
            if (e.SessionId == this.SessionId)
            {
                this.UpdateIsInFineTuning();
            }
        }

        /// <summary>
        /// The on selection changed.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        private void OnSelectionChanged(SelectionChangedEvent e)
        {
            if (e.FittingSessionId == this.SessionId)
            {
                this.UpdateIsInFineTuning();
            }
        }

        /// <summary>
        /// The on instrument settings requery suggested.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        private void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent e)
        {
            if (e.FittingSessionId == this.SessionId)
            {
                this.UpdateIsInFineTuning();
            }
        }

        /// <summary>
        /// The on instrument group changed event.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            // Connected sides can change which toolbar commands are usable, so the toolbar is
            // asked to requery without recalculating the fine-tuning flag.
            this.PublishEvent(new ToolBarCommandsRequerySuggestedEvent());
        }

        /// <summary>
        /// The on new fitting started event handler.
        /// </summary>
        /// <param name="e">
        /// The event object.
        /// </param>
        private void OnNewFittingStarted(NewFittingStartedEvent e)
        {
            // No session check is made here, since a new fitting makes the current session the
            // relevant one.
            this.UpdateIsInFineTuning();
        }

        /// <summary>
        /// The update is in fine tuning.
        /// </summary>
        private void UpdateIsInFineTuning()
        {
            var instrumentSelection = this.selectionManager.Value.GetInstrumentSelectionSnapshot(this.SessionId);
            var isInFineTuning = false;
            // Fine tuning needs at least one selected instrument. With an empty selection the flag
            // is false whatever mode the session summary reports.
            if (instrumentSelection != null && (instrumentSelection.Left != null || instrumentSelection.Right != null))
            {
                var sessionSummary = this.sessionManager.Value.GetSessionSummary(this.SessionId);
                isInFineTuning = sessionSummary != null && sessionSummary.FittingMode == FittingMode.FineTuning;
            }

            // The toolbar event is published only when the value actually changes, so repeated
            // events with no change do not trigger a requery storm.
            if (isInFineTuning != this.IsInFineTuning)
            {
                this.IsInFineTuning = isInFineTuning;
                this.PublishEvent(new ToolBarCommandsRequerySuggestedEvent());
            }
        }
    }
}
