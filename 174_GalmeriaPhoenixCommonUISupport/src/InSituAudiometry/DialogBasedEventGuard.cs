/*
 * Runs a caller-supplied action while a confirmation dialog is shown, and closes that dialog when
 * one of the configured events arrives. Callers set it up with ForAction, ShowDialog and
 * DismissOn, then call Run once. Run subscribes the handlers that DismissOn deferred, plus a
 * listener for rendered views. It then executes the action, requests the confirmation, and returns
 * whatever result a dismissing event set by the time that request returns. The result and
 * requestedClose fields are shared between handlers and are guarded by syncObj, so only the first
 * matching event sets the result and closes the dialog. If that event arrives before the dialog is
 * rendered, OnNewViewRendered closes it again once it appears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.InSituAudiometry
{
    /// <summary>
    /// Not exported as a singleton, so each import or Factory call yields a fresh guard; a guard
    /// can run only once.
    /// </summary>
    [Export(typeof(DialogBasedEventGuard), IsSingleton = false)]
    public class DialogBasedEventGuard : ILoggable
    {
        private readonly IEventAggregator eventAggregator;

        private readonly IConfirmationService confirmationService;

        private readonly IViewController viewController;

        /// <summary>
        /// Guards result and requestedClose, which dismissal handlers write on the UI thread and
        /// OnNewViewRendered reads on the publisher thread.
        /// </summary>
        private readonly object syncObj = new object();

        private bool isRunning;

        /// <summary>
        /// Keeps its default value if no dismissing event fires before Run returns.
        /// </summary>
        private GuardResult result;

        private Action action;

        private string confirmationViewName;

        /// <summary>
        /// Each entry subscribes one handler when invoked and returns the delegate that removes it;
        /// nothing is subscribed until Run calls Subscribe.
        /// </summary>
        private readonly List<Func<Action>> lazySubscriptions = new List<Func<Action>>();

        /// <summary>
        /// Set by the first matching dismissal event; later matches see it and do nothing, so
        /// result keeps the first event's value.
        /// </summary>
        private bool requestedClose;

        /// <summary>
        /// Filled by Subscribe inside Run, before any DismissOn handler can exist to call
        /// Unsubscribe.
        /// </summary>
        private Action[] unsubscribeTokens;

        private readonly IUiSynchronizationContext uiSynchronizationContext;

        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public DialogBasedEventGuard(IEventAggregator eventAggregator,
                       IConfirmationService confirmationService,
                       IViewController viewController,
                       IProvideUiSynchronizationContext provideUiSynchronization,
                       [Instance(IsOptional = true)] ILogging<DialogBasedEventGuard> logging = null)
        {
            // Only this dependency is checked, because its context is read immediately below; the
            // others are stored as given.
            if(provideUiSynchronization == null) throw new ArgumentNullException(nameof(provideUiSynchronization));

            this.eventAggregator = eventAggregator;
            this.confirmationService = confirmationService;
            this.viewController = viewController;
            Logging = logging;
            uiSynchronizationContext = provideUiSynchronization.SynchronizationContext;
        }

        public GuardResult Status => result;

        /// <summary>
        /// A guard holds exactly one action, and it cannot be changed once Run has started.
        /// </summary>
        public DialogBasedEventGuard ForAction(Action toExecute)
        {
            if(toExecute == null) throw new ArgumentNullException(nameof(toExecute));
            if(isRunning)
            {
                throw new InvalidOperationException("Guard has already run. Create new one!"); // no localization
            }
            if(action != null)
            {
                throw new InvalidOperationException("Action was already assigned. Either combine multiple actions on caller side or create a second guard."); // no localization
            }
            action = toExecute;
            return this;
        }

        /// <summary>
        /// May be called again before Run; the last name given is the one shown and closed.
        /// </summary>
        public DialogBasedEventGuard ShowDialog(string dialogViewName)
        {
            if(string.IsNullOrEmpty(dialogViewName)) throw new ArgumentNullException(nameof(dialogViewName));
            if(isRunning)
            {
                throw new InvalidOperationException("EventGuard has already run. Create new one!"); // no localization
            }
            confirmationViewName = dialogViewName;
            return this;
        }

        /// <summary>
        /// Each call adds one deferred subscription, so several event types can compete and the
        /// first match wins. A null filter lets any event of type T dismiss the dialog, and
        /// asResult becomes the value Run returns.
        /// </summary>
        public DialogBasedEventGuard DismissOn<T>(Func<T, bool> filter = null, GuardResult asResult = GuardResult.Unknown)
            where T : PhoenixEvent<T>, new()
        {
            if(isRunning)
            {
                throw new InvalidOperationException("EventGuard has already run. Create new one!"); // no localization
            }

            Func<Action> subscribeAction = () =>
                                           {
                                               Action<T> handler = eventToCheck =>
                                                                   {
                                                                       if(filter == null || filter(eventToCheck))
                                                                       {
                                                                           bool closeView = false;
                                                                           // The decision is taken under the lock, but the
                                                                           // close and unsubscribe run outside it, so the lock
                                                                           // is not held across the UI call.
                                                                           lock(syncObj)
                                                                           {
                                                                               if(!requestedClose)
                                                                               {
                                                                                   result = asResult;
                                                                                   requestedClose = true;
                                                                                   closeView = true;
                                                                               }
                                                                           }

                                                                           if(closeView)
                                                                           {
                                                                               this.Log()
                                                                                   .Debug("Request to close view " + confirmationViewName);
                                                                               CloseDialog();
                                                                               // Removes every DismissOn handler, including this
                                                                               // one, so no second event is processed.
                                                                               Unsubscribe();
                                                                           }
                                                                       }
                                                                   };
                                               // Dismissal handlers are delivered on the UI thread.
                                               eventAggregator.Subscribe(handler, EventThread.UIThread);
                                               return () => eventAggregator.Unsubscribe(handler);
                                           };
            lazySubscriptions.Add(subscribeAction);
            return this;
        }

        public GuardResult Run()
        {
            if(action == null)
            {
                throw new InvalidOperationException("Action to execute is null");
            }
            if(string.IsNullOrEmpty(confirmationViewName))
            {
                throw new InvalidOperationException("Name of the dialog to display is empty");
            }
            if(isRunning)
            {
                throw new InvalidOperationException("EventGuard has already run. Create new one!"); // no localization
            }
            this.Log().Debug("Executing guard");
            // Set before subscribing, so later configuration calls throw while the guard is
            // running.
            isRunning = true;
            // Subscriptions are made before the action runs, so events raised by the action itself
            // are still seen.
            Subscribe();
            action();
            this.Log().Debug("Requesting confirmation: " + confirmationViewName);
            // An empty action dictionary is passed, so the dialog is ended by CloseDialog when a
            // dismissing event arrives.
            confirmationService.RequestConfirmation(confirmationViewName, new Dictionary<string, Action>(), true);
            this.Log().Debug($"Guard execution finished with result:{result}");
            return result;
        }

        private void Subscribe()
        {
            this.Log().Debug("Subscribing to events");
            // Delivered on the publisher thread, not the UI thread.
            eventAggregator.Subscribe<NotificationRenderedToUserEvent>(OnNewViewRendered, EventThread.PublisherThread);
            // ToArray forces every deferred subscription to run now and keeps the unsubscribe
            // delegates.
            unsubscribeTokens = lazySubscriptions.Select(ls => ls()).ToArray();
        }

        private void OnNewViewRendered(NotificationRenderedToUserEvent e)
        {
            this.Log().Debug("OnNewViewRendered: " + e.ViewName);

            // Rendered events for other views are ignored, and the listener stays subscribed until
            // this dialog is rendered.
            if(e.ViewName == confirmationViewName)
            {
                lock(syncObj)
                {
                    // Covers a dismissal that happened before the dialog was shown, closing it now
                    // that it is on screen.
                    if(requestedClose)
                    {
                        this.Log().Debug("Guard was dismissed before entertainment was rendered to user.");
                        CloseDialog();
                    }
                }

                // Unsubscribes after the first rendering of this dialog, so later renderings are
                // not handled.
                eventAggregator.Unsubscribe<NotificationRenderedToUserEvent>(OnNewViewRendered);
            }
        }

        private void CloseDialog()
        {
            // The close is passed to the UI synchronization context because callers such as
            // OnNewViewRendered run on the publisher thread.
            uiSynchronizationContext.Send(() => viewController.CloseView(confirmationViewName), DispatcherPriority.Normal);
        }

        private void Unsubscribe()
        {
            this.Log().Debug("Unsubscribing from events");
            // Calls each delegate that was collected from the deferred subscriptions.
            foreach(Action unsubscribeToken in unsubscribeTokens)
            {
                unsubscribeToken();
            }
        }

        /// <summary>
        /// Lets callers create a new guard for each use, which fits the run-once rule.
        /// </summary>
        [ImportingFactory]
        public delegate DialogBasedEventGuard Factory();
    }
}
