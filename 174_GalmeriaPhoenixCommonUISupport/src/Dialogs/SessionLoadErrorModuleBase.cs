using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support.Dialogs
{
    /// <summary>
    /// Common basic module base for session related errors, e.g. invalid session on cloud, failed to download invalid session data, ...
    /// </summary>
    public abstract class SessionLoadErrorModuleBase : Module
    {
        private readonly Lazy<IConfirmationService> confirmationService;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private bool isControlledExternally;
        /// <summary>
        /// Load events for the current session are queued here while another part holds control,
        /// and they are replayed in arrival order when control is given back.
        /// </summary>
        private readonly IList<SessionDataLoadedEvent> pendingEvents = new List<SessionDataLoadedEvent>();


        /// <summary>
        /// Initializes a new instance of the <see cref="SessionLoadErrorModuleBase"/> class.
        /// </summary>
        /// <param name="confirmationService">The confirmation service.</param>
        /// <param name="fittingSupport">Provides access to data specific to the current module.</param>
        /// <param name="moduleSupport">The support class for loosely coupled modules.</param>
        protected SessionLoadErrorModuleBase(Lazy<IConfirmationService> confirmationService, Lazy<IFittingSupport> fittingSupport, IModuleSupport moduleSupport)
           : base(moduleSupport)
        {
            this.confirmationService = confirmationService;
            this.fittingSupport = fittingSupport;
        }


        /// <summary>
        /// Initialize method needs to be called from derived classes.
        /// </summary>
        public override void Initialize()
        {
            SubscribeToEvent<SessionDataLoadedEvent>(OnSessionDataLoaded, EventThread.Application);


            RegisterCommand(new PhoenixCommand(_ =>
            {
                // While this flag is set, load results are queued instead of shown, so no error
                // dialog opens over a flow that has taken control.
                isControlledExternally = true;
            }, _ => true)
            {
                Id = "SessionLoadError.TakeControl"
            });

            RegisterCommand(new PhoenixCommand(_ =>
                {
                    ShowIfNeededAndGiveBackControl();
                }, _ => true)
                {
                    Id = "SessionLoadError.ShowIfNeededAndGiveBackControl"
                });
        }


        /// <summary>
        /// Only results for the current fitting session are considered. Loads of any other session
        /// never raise a dialog.
        /// </summary>
        private void OnSessionDataLoaded(SessionDataLoadedEvent e)
        {
            // do not show error when any other session is loaded
            if (e.FittingSessionId != fittingSupport.Value.SessionId)
                return;

            if (isControlledExternally)
            {
                pendingEvents.Add(e);
                return;
            }

            ShowIfNeeded(e);
        }

        private void ShowIfNeededAndGiveBackControl()
        {
            // The flag is cleared before the replay so that nothing raised during it is queued
            // again. The queue is emptied only after every queued result has been shown.
            isControlledExternally = false;
            foreach (SessionDataLoadedEvent eventData in pendingEvents)
            {
                ShowIfNeeded(eventData);
            }
            pendingEvents.Clear();
        }

        /// <summary>
        /// Each known failure result maps to its own confirmation view. Any other load result shows
        /// nothing.
        /// </summary>
        private void ShowIfNeeded(SessionDataLoadedEvent e)
        {
            if (e.LoadResult == ValidationResult.InvalidSession)
                confirmationService.Value.RequestConfirmation("SessionLoadErrorView", new Dictionary<string, Action>(), true);

            if (e.LoadResult == ValidationResult.VersionNotValid)
                confirmationService.Value.RequestConfirmation("SessionLoadInvalidVersionView", new Dictionary<string, Action>(), true);

            // A development session is reported at info severity and carries the event's Info
            // text, unlike the two error views.
            if (e.LoadResult == ValidationResult.DevelopmentSession)
                confirmationService.Value.RequestConfirmation("DevelopmentModeDialogView", new Dictionary<string, Action>(), string.Empty, e.Info, true, Severity.Info);
        }
    }
}
