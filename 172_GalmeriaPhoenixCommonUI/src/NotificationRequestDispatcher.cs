/*
 * Routes notification requests to one of two popup handlers. Requests raised on the UI thread that
 * built this module go to the default handler, and requests from any other thread go to the
 * new-UI-thread handler. Initialize subscribes to three events. View activation and application
 * shutdown are forwarded to both handlers. Each notification request becomes a PhoenixNotification
 * that carries the calling thread, and it is handed to the chosen handler through Invoke.
 */
namespace Galmeria.Phoenix.CommonUI
{
    using System;
    using System.Threading;
    using System.Windows.Threading;
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.CommonUI.Core;
    using Galmeria.Phoenix.Composition;

    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class NotificationRequestDispatcher : Module, ILoggable
    {
        private readonly IPopupWindowAction defaultWindowHandler;
        private readonly IPopupWindowAction newUiThreadWindowHandler;
        private readonly Lazy<ILogging<NotificationRequestDispatcher>> logging;
        private readonly IDispatcher dispatcher;

        public ILogging Logging => this.logging?.Value;

        [ImportingConstructor]
        internal NotificationRequestDispatcher(
            IModuleSupport moduleSupport,
            [Instance("DefaultPopupHandler")]IPopupWindowAction defaultWindowHandler,
            [Instance("NewUIThreadPopupHandler")]IPopupWindowAction newUiThreadWindowHandler,
            IDispatcher dispatcher,
            [Instance(IsOptional = true)]Lazy<ILogging<NotificationRequestDispatcher>> logging = null)
            : base(moduleSupport)
        {
            this.defaultWindowHandler = defaultWindowHandler;
            this.newUiThreadWindowHandler = newUiThreadWindowHandler;
            this.logging = logging;
            // Captures the dispatcher of the constructing thread. CheckAccess on it later decides
            // which handler serves a request, so the thread that builds this module counts as the
            // main thread.
            this.dispatcher = dispatcher.FromThread(Thread.CurrentThread);
        }

        public override void Initialize()
        {
            this.SubscribeToEvent<BeforeNewViewActivatedEvent>(this.OnNewViewOpening, EventThread.UiMessagePump);
            this.SubscribeToEvent<NotificationRequestedEvent>(this.OnNotificationRequested, EventThread.UiThread);
            this.SubscribeToEvent<ApplicationShutdownEvent>(this.OnApplicationShutdown, EventThread.UiThread);
        }

        private void OnApplicationShutdown(ApplicationShutdownEvent e)
        {
            this.defaultWindowHandler.CleanupOnApplicationShutdown();
            this.newUiThreadWindowHandler.CleanupOnApplicationShutdown();
        }

        private void OnNewViewOpening(BeforeNewViewActivatedEvent e)
        {
            this.defaultWindowHandler.OptionallyCloseExistingNotificationsBeforeOpeningNewOne(e);
            this.newUiThreadWindowHandler.OptionallyCloseExistingNotificationsBeforeOpeningNewOne(e);
        }

        private void OnNotificationRequested(NotificationRequestedEvent e)
        {
            // A null event or a missing view is logged here and then skipped by the second check,
            // so nothing is shown.
            if (e?.NotificationView == null)
            {
                this.Log().Error("Received invalid/empty notification request.");
            }

            if (e?.NotificationView != null)
            {
                this.ShowNotification(e.NotificationView, e.Callback, e.IsModal, e.HostName, e.CenterToMainAppWindow);
            }
        }

        private void ShowNotification(IView content, Action callback, bool isModal, string hostViewName, bool center)
        {
            bool isMainThread = this.dispatcher.CheckAccess();
            // Modal display is only allowed from the main thread. From any other thread the
            // request is downgraded to modeless, with a warning.
            if (!isMainThread && isModal)
            {
                isModal = false;
                this.Log().Warn("Not possible to trigger modal windows on other UI thread.");
            }

            this.Log().Debug($"Requested to display notification, IsModal={isModal}, IsMainThread={isMainThread}");

            // Thread records the caller's thread, which the new-UI-thread handler uses to find
            // that thread's dispatcher.
            var notification = new PhoenixNotification
            {
                Thread = Thread.CurrentThread,
                Content = content,
                HostViewName = hostViewName,
                IsModal = isModal,
                CenterToShell = center,
            };

            // Example: a modal request raised on a worker UI thread gives isMainThread false, so
            // isModal is forced to false and the new-UI-thread handler receives the request.
            IPopupWindowAction handler = isMainThread ? this.defaultWindowHandler : this.newUiThreadWindowHandler;
            this.Invoke(() => handler.Show(notification, callback), DispatcherPriority.Normal);
        }
    }
}
