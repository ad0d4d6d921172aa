/*
 * Handles unhandled exceptions for a WPF application. The constructor hooks the AppDomain and
 * dispatcher exception events, and Initialize must be called later to supply the logger, status
 * controller, event aggregator and main dispatcher. UnhandledException marks the status as
 * faulted. A Faulted ApplicationStatusChangedEvent reaching OnStatusChangedEvent then runs
 * OnApplicationFaulted. That method either raises RecoverAfterException, or starts a kill watchdog
 * and raises CloseAfterException. A static wait handle tells other threads, such as the shutdown
 * command, when handling is done. The unhandledExceptionHandled flag, guarded by lockObject, lets
 * only one fault be handled at a time.
 */
namespace Galmeria.Phoenix.Application.Bootstrapper
{
    using global::Galmeria.Phoenix.Application.ApplicationCore;
    using global::Galmeria.Phoenix.ApplicationService.LoggingService;
    using global::Galmeria.Phoenix.BusinessLogic.ActionQueue;
    using System;
    using System.Threading;
    using System.Windows;
    using System.Windows.Threading;

    public class UnhandledExceptionHandler : IActionQueueCallback
    {
        /// <summary>
        /// Starts signaled, so WaitUntilExceptionHandled returns at once when no exception is
        /// pending. It is reset while an exception is handled and set again when
        /// OnApplicationFaulted finishes.
        /// </summary>
        private static readonly AutoResetEvent ExceptionHandledEvent = new AutoResetEvent(true);
        private readonly object lockObject = new object();
        private readonly Action closeSplashScreenAction;
        private bool unhandledExceptionHandled;
        private IEventAggregator eventAggregator;
        private ILogging logger;
        private IApplicationStatusController statusController;
        private IActionQueue actionQueue;
        private bool isStateMachineStopped;
        public event EventHandler CloseAfterException = delegate { };
        public event EventHandler RecoverAfterException = delegate { };
        private Dispatcher MainThreadDispatcher { get; set; }
        public bool StateMachineEngineIsRunning { get; set; }
        public UnhandledExceptionHandler(Action closeSplashScreenAction)
        {
            this.closeSplashScreenAction = closeSplashScreenAction;
            // For a terminating exception, the status subscription is dropped and
            // OnApplicationFaulted runs directly with canRecover false on the main dispatcher
            // thread, invoked synchronously from other threads. Because canRecover is false, it
            // cannot raise RecoverAfterException.
            AppDomain.CurrentDomain.UnhandledException += (sender, args) =>
            {
                closeSplashScreenAction?.Invoke();

                this.logger.Info("IsTerminating is {0}", args.IsTerminating);
                if (args.IsTerminating)
                {
                    this.eventAggregator.Unsubscribe<ApplicationStatusChangedEvent>(OnStatusChangedEvent);
                }
                this.UnhandledException(nameof(AppDomain) + "." + nameof(AppDomain.CurrentDomain), args.ExceptionObject as Exception);
                if (args.IsTerminating)
                {
                    if (this.MainThreadDispatcher.CheckAccess())
                    {
                        OnApplicationFaulted(false);
                    }
                    else
                    {
                        this.MainThreadDispatcher.Invoke(() =>
                        {
                            OnApplicationFaulted(false);
                        });
                    }
                }
            };

            Application? current = Application.Current;
            if (current is not null)
            {
                current.DispatcherUnhandledException += (_, e) =>
                {
                    closeSplashScreenAction?.Invoke();
                    // Once the status is Stopped, dispatcher exceptions are left unhandled here,
                    // so WPF's default behavior applies. Otherwise they count as handled only
                    // after Initialize has supplied a status controller.
                    if (isStateMachineStopped)
                    {
                        return;
                    }

                    e.Handled = this.statusController is not null;
                    this.UnhandledException("System.Windows.Application.Current", e.Exception);
                };
            }
        }

        public void Initialize(ILogging logger,
            IApplicationStatusController applicationStatusController,
            IEventAggregator eventAggregator,
            IActionQueue actionQueue,
            IConditionCatalog conditionCatalog)
        {
            this.logger = logger;
            this.statusController = applicationStatusController;
            this.eventAggregator = eventAggregator;
            this.eventAggregator.Subscribe<ApplicationStatusChangedEvent>(OnStatusChangedEvent);
            this.actionQueue = actionQueue;
            conditionCatalog.RegisterCondition("ApplicationStatusStatusFaulted", conditionArgs => this.statusController.IsFaulted);
            conditionCatalog.RegisterCondition("ApplicationStatusStatusNotFaulted", conditionArgs => !this.statusController.IsFaulted);

            if (this.actionQueue != null)
            {
                this.actionQueue.Register(this);
            }

            // Requires Application.Current to exist; the AppDomain handler uses this dispatcher to
            // reach the main thread.
            this.MainThreadDispatcher = Application.Current.Dispatcher;
        }

        /// <summary>
        /// After the timeout, the continuation releases the single-instance mutexes and kills the
        /// current process. Nothing cancels it, so the process must exit by itself before then.
        /// </summary>
        public static void StartKillApplicationWatchdog(int timeoutInMs = 30000)
        {
            // Start watchdog
            _ = Task.Delay(timeoutInMs).ContinueWith(task =>
              {
                  // When watchdog is timed out, the main process will be killed if it has not been ended yet.
                  SingleInstanceHandler.Release();
                  System.Diagnostics.Process.GetCurrentProcess().Kill();
              });
        }

        public static void WaitUntilExceptionHandled(int timeoutInMs = 120000)
        {
            // Because the handle is an AutoResetEvent, a successful wait consumes the signal, and
            // a second waiter blocks until the next Set or its own timeout. The result of the wait
            // is discarded.
            _ = ExceptionHandledEvent.WaitOne(timeoutInMs);
        }

        private void OnStatusChangedEvent(ApplicationStatusChangedEvent eventData)
        {
            // Any status change clears the stopped flag, and only Stopped sets it again. Recovery
            // is offered only while StateMachineEngineIsRunning is true.
            this.isStateMachineStopped = false;
            if (eventData.Status == ApplicationStatus.Faulted)
            {
                var canRecover = this.StateMachineEngineIsRunning;
                OnApplicationFaulted(canRecover, eventData.Exception);
            }
            else if (eventData.Status == ApplicationStatus.Stopped)
            {
                this.isStateMachineStopped = true;
            }
        }

        private void OnApplicationFaulted(bool canRecover, Exception exception = null)
        {
            this.logger.Info("OnApplicationFaulted is called");
            lock (this.lockObject)
            {
                if (this.unhandledExceptionHandled)
                {
                    return;
                }

                this.unhandledExceptionHandled = true;
                ExceptionHandledEvent.Reset();
                var confirmationService = ServiceLocator.Current.GetInstance<IConfirmationService>();
                try
                {
                    var dispatcher = Application.Current?.Dispatcher;
                    // When there is no dispatcher, or it has started shutting down, neither event
                    // is raised and unhandledExceptionHandled stays true, so later faults are
                    // ignored.
                    if (dispatcher is not null && !dispatcher.HasShutdownStarted)
                    {
                        // A recognized exception with canRecover true skips the view and recovers
                        // at once; clearing the flag lets a later fault be handled again.
                        if (ShouldBeIgnored(exception) && canRecover)
                        {
                            this.logger?.Error("Ignored exception: Exception:{0}", exception);

                            // When an exception is caught, the framework for the MSP/SFP application does not trigger the destructors of
                            // objects that create tasks. This can cause issues because those tasks will be killed when the application exits.
                            // To prevent this, we should manually call the destructors for these objects (e.g. the ViewController) before the application exits.
                            // This ensures that any tasks are properly shut down and cleaned up
                            this.unhandledExceptionHandled = false;
                            this.RecoverAfterException(this, EventArgs.Empty);
                        }
                        else if (confirmationService.ShowUnhandledExceptionView() && canRecover)
                        {
                            this.unhandledExceptionHandled = false;
                            this.RecoverAfterException(this, EventArgs.Empty);
                        }
                        else
                        {
                            // The 30-second kill watchdog starts before close is requested, so the
                            // process ends even if closing never completes.
                            UnhandledExceptionHandler.StartKillApplicationWatchdog();

                            // Observe:
                            // Application exit is initiated asynchronously, so it is important to not dispatch calls to the main
                            // thread after the application has started shutting down. This app design was inherited together with
                            // the new WPF bootstrapper.

                            this.CloseAfterException(this, EventArgs.Empty);
                        }
                    }
                }
                catch (Exception serviceLocatorException)
                {
                    this.logger.Error("OnApplicationFaulted produced an exception. So we give up...:", serviceLocatorException);
                    this.CloseAfterException(this, EventArgs.Empty);
                }
                finally
                {
                    // Releases waiters on every path that got past the duplicate check.
                    ExceptionHandledEvent.Set();
                }
            }
        }

        public void UnhandledException(string context, Exception exception)
        {
            lock (this.lockObject)
            {
                // While a fault is being handled, further exceptions are dropped until a recovery
                // path clears the flag.
                if (this.unhandledExceptionHandled)
                {
                    return;
                }

                // The handle is reset before the null check. When no status controller exists yet,
                // it stays reset until OnApplicationFaulted runs or a waiter times out.
                ExceptionHandledEvent.Reset();

                // If we don't have any controller it's impossible to act further, and we should just
                // let the app do what it wants (most likely terminate on a WPF exception).
                if (this.statusController is null)
                {
                    return;
                }

                // Update state via the state machine
                this.statusController.ChangeToFaulted(exception);

                this.logger?.Error("UnhandledException passed to the application status controller. Context:{0}, Exception:{1}", context, exception);
            }
        }

        private bool ShouldBeIgnored(Exception exception)
        {
            if (exception is NullReferenceException)
            {
                // Example: a NullReferenceException whose stack trace includes
                // PopupSecurityHelper.GetWindowRect returns true. The same exception from anywhere
                // else, any other exception type, or a null stack trace returns false.
                if (exception.StackTrace?.Contains("System.Windows.Controls.Primitives.Popup.PopupSecurityHelper.GetWindowRect()") ?? false)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
