/*
 * Shows a notification when incompatible programs are resolved for the current fitting session,
 * and removes it when that session closes, when its detect/connect state changes to anything but
 * DetectedNewSession, or when programs are applied or cloud-copied and a suggested replacement
 * program is present. Every handler is subscribed on the main thread and compares the event's
 * session id with the current session id. Events from other sessions are therefore ignored.
 * Removal always goes through CloseNotification, which removes the notification by the constant
 * id.
 */
using System;
using System.Windows.Threading;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.NotificationCenter;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Notification;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public partial class IncompatibleProgramsNotificationModule : Module
    {
        /// <summary>
        /// Used to identify the notification when it is removed, so it must match the id the
        /// notification is shown under.
        /// </summary>
        private const string NotificationId = "IncompatibleProgramsNotification";
        private readonly Lazy<IIncompatibleProgramsNotificationSupport> incompatibleProgramsNotificationSupport;
        private readonly Lazy<IProvideFittingSession> provideFittingSession;
        private readonly Lazy<INotificationCenter> notificationCenter;
        private readonly NavigateToStateCommandWrapper.Factory navigateToStateCommandWrapperFactory;

        [ImportingConstructor]
        public IncompatibleProgramsNotificationModule(
            IModuleSupport moduleSupport,
            NavigateToStateCommandWrapper.Factory navigateToStateCommandWrapperFactory,
            Lazy<IIncompatibleProgramsNotificationSupport> incompatibleProgramsNotificationSupport,
            Lazy<IProvideFittingSession> provideFittingSession,
            Lazy<INotificationCenter> notificationCenter)
            : base(moduleSupport)
        {
            this.incompatibleProgramsNotificationSupport=incompatibleProgramsNotificationSupport;
            this.navigateToStateCommandWrapperFactory=navigateToStateCommandWrapperFactory;
            this.provideFittingSession=provideFittingSession;
            this.notificationCenter=notificationCenter;
        }

        public override void Initialize()
        {
            // The subscriptions made here are the module's only entry points; no handler runs
            // before Initialize.
            this.SubscribeToEvent<IncompatibleProgramsResolvedEvent>(
                OnIncompatibleProgramsResolved,
                EventThread.MainThread);

            this.SubscribeToEvent<SessionClosedEvent>(OnSessionClosed, EventThread.MainThread);
            this.SubscribeToEvent<ConnectDetectStateChangedEvent>(OnConnectDetectStateChanged, EventThread.MainThread);
            this.SubscribeToEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged, EventThread.MainThread);
        }

        private void OnIncompatibleProgramsResolved(IncompatibleProgramsResolvedEvent e)
        {
            // Compares against the session that is current when the event is handled, not when it
            // was raised.
            if (this.provideFittingSession.Value.SessionId == e.FittingSessionId)
            {
                ShowNotification();
            }
        }

        private void OnSessionClosed(SessionClosedEvent e)
        {
            if (this.provideFittingSession.Value.SessionId == e.FittingSessionId)
            {
                CloseNotification();
            }
        }

        private void OnConnectDetectStateChanged(ConnectDetectStateChangedEvent e)
        {
            // Reaching DetectedNewSession leaves the notification open; any other new state for
            // this session closes it.
            if (this.provideFittingSession.Value.SessionId == e.FittingSessionId && e.NewState != ConnectDetectState.DetectedNewSession)
            {
                CloseNotification();
            }
        }

        private void OnProgramManagerStateChanged(ProgramManagerStateChangedEvent e)
        {
            // The conditions short-circuit, so the support service is queried only for apply or
            // cloud-copy operations on the current session.
            if (IsProgramSetupChanged(e.ProgramManagerOperation)
                && this.provideFittingSession.Value.SessionId == e.FittingSessionId
                && this.incompatibleProgramsNotificationSupport.Value.IsSuggestedReplacementProgramPresent(e.FittingSessionId))
            {
                CloseNotification();
            }
        }

        private bool IsProgramSetupChanged(ProgramManagerOperation? operation)
        {
            // A null operation does not match the pattern and counts as no setup change.
            if (operation is (ProgramManagerOperation.Apply or ProgramManagerOperation.CloudDataCopy))
            {
                return true;
            }

            return false;
        }

        private void CloseNotification()
        {
            // Removal is handed to the module's BeginInvoke at Normal dispatcher priority instead
            // of being called on the notification center directly.
            this.BeginInvoke(() => this.notificationCenter.Value.RemoveNotification(NotificationId), DispatcherPriority.Normal);
        }
    }
}
