/*
 * Runs the shell as a single-instance application: the base class sends the first launch to
 * OnStartup and any later launch to OnStartupNextInstance. OnStartup shows a splash screen, hooks
 * process-wide exception handlers and starts a bootstrapper. That bootstrapper's container
 * supplies the data repository, the remote-control service host and the audio device monitor. It
 * then blocks in App.Run until the UI exits and tears everything down through OnShutdown.
 * Unhandled exceptions from the app domain, the dispatchers, unobserved tasks and the startup
 * sequence all go to ProcessUnhandledException. The handler fields double as registration markers,
 * checked before each hook and unhook.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Autofac;
using Autofac.Integration.Wcf;
using Syrora.SoundStudio.Communication;
using Syrora.SoundStudio.Contracts;
using Syrora.SoundStudio.Data;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.UI.Containers;
using Syrora.SoundStudio.UI.Infrastructure.Windows;
using Syrora.SoundStudio.UI.Services;
using Microsoft.VisualBasic.ApplicationServices;
using StartupEventArgs = Microsoft.VisualBasic.ApplicationServices.StartupEventArgs;

namespace Syrora.SoundStudio.Shell
{
    public sealed class AppInstanceManager : WindowsFormsApplicationBase, IDisposable
    {
        /// <summary>
        /// Action names and category passed to TraceUser so the startup, new-instance and shutdown
        /// records can be grouped together.
        /// </summary>
        private const string StartupAction = "Startup";
        private const string StartupNewInstanceAction = "StartupNewInstance";
        private const string ShutdownAction = "Shutdown";
        private const string LifetimeCategory = "Lifetime";

        /// <summary>
        /// Lazy, so the logger is only built when the first message is written.
        /// </summary>
        private static readonly Lazy<Logger<AppInstanceManager>> Logger = new Lazy<Logger<AppInstanceManager>>(() => new NLogLogger<AppInstanceManager>());

        /// <summary>
        /// Used with Interlocked as a one-shot flag: 0 until the first error is handled, then 1 for
        /// the rest of the process.
        /// </summary>
        private int generalErrorHandled;
        /// <summary>
        /// OnStartup calls OnShutdown explicitly after App.Run returns, so this flag keeps any
        /// further call from tearing down a second time.
        /// </summary>
        private bool alreadyShutdown;
        private App application;
        /// <summary>
        /// The handler delegates are stored so the same instances can be removed later; a non-null
        /// field means that handler is currently registered.
        /// </summary>
        private DispatcherUnhandledExceptionEventHandler applicationOnDispatcherUnhandledException;
        private AppBootstrapper bootstrapper;
        private DispatcherUnhandledExceptionEventHandler currentDispatcherOnUnhandledException;
        private System.UnhandledExceptionEventHandler currentDomainOnUnhandledException;
        private bool disposed;
        private ServiceHost serviceHost;
        private IAudioDeviceMonitor audioDeviceMonitor;
        private EventHandler<UnobservedTaskExceptionEventArgs> taskSchedulerOnUnobservedTaskException;

        /// <summary>
        /// With IsSingleInstance set, a second launch is routed to the running process's
        /// OnStartupNextInstance instead of starting its own OnStartup.
        /// </summary>
        public AppInstanceManager()
        {
            // Initialise it to run single instance.
            IsSingleInstance = true;
        }

        public void Dispose()
        {
            // Calls after the first do nothing, and the null-conditional skips the host if startup
            // never created it.
            if (!this.disposed)
            {
                ((IDisposable)this.serviceHost)?.Dispose();
                this.disposed = true;
            }
        }

        /// <summary>
        /// Blocks for the whole application lifetime, because App.Run is called inside and only
        /// returns when the UI exits.
        /// </summary>
        protected override bool OnStartup(StartupEventArgs eventArgs)
        {
            base.OnStartup(eventArgs);

            var splashScreen = new SplashScreen("/Resources/Images/SplashScreen.png");
            // With autoClose false the splash stays up until closed explicitly; it is handed to
            // App below.
            splashScreen.Show(false, true);

            // Registered before the bootstrapper starts, because InitializeBootstrapper sits
            // outside the try block and its exceptions can only reach the domain-level handler.
            this.RegisterUnhandledExceptions();

            this.InitializeBootstrapper();

            try
            {
                var unifiedDataRepository = this.bootstrapper.Container.Resolve<IUnifiedDataRepository>();
                // LogStartup reads culture and unit settings from HcpData, so a missing value is
                // turned into an exception here and handled by the catch below.
                if (unifiedDataRepository.HcpData == null)
                {
                    throw new ArgumentNullException($"{nameof(unifiedDataRepository.HcpData)} should not be null.");
                }

                this.application = new App(this.bootstrapper, splashScreen);
                // Must come after App is constructed, since it subscribes to that instance's
                // DispatcherUnhandledException.
                this.RegisterUnhandledApplicationExceptions();

                this.serviceHost = new ServiceHost(typeof(SoundStudioRemoteControl));
                // Lets the WCF service instances be resolved from the bootstrapper's Autofac
                // container instead of being created by WCF directly.
                this.serviceHost.AddDependencyInjectionBehavior<ISoundStudioRemoteControl>(this.bootstrapper.Container);
                this.OpenCommunicationServiceHost();

                this.audioDeviceMonitor = this.bootstrapper.Container.Resolve<IAudioDeviceMonitor>();
                this.audioDeviceMonitor.Start();

                this.LogStartup(eventArgs.CommandLine);

                // Returns only when the WPF application exits.
                this.application.Run();

                // Must run before OnShutdown, which stops the bootstrapper and clears it, while
                // LogShutdown still resolves services from its container.
                this.LogShutdown();

                this.OnShutdown();
            }
            catch (Exception e)
            {
                this.ProcessUnhandledException(e);
            }

            // Returning false tells the base class not to continue into its own run phase, since
            // App.Run has already run and finished.
            return false;
        }

        protected override void OnShutdown()
        {
            // Ensures the teardown steps run at most once.
            if (this.alreadyShutdown)
            {
                return;
            }

            this.alreadyShutdown = true;

            // Steps run roughly in reverse of startup; the process-level handlers are removed last
            // so they stay active during the earlier steps.
            this.audioDeviceMonitor.Stop();
            this.CloseCommunicationServiceHost();
            this.UnregisterUnhandledApplicationExceptions();
            this.FinalizeBootstrapper();
            this.UnregisterUnhandledExceptions();

            base.OnShutdown();
        }

        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
        {
            base.OnStartupNextInstance(eventArgs);

            // The command line is passed to the already running App via Activate, so the existing
            // instance handles the second launch.
            eventArgs.BringToForeground = true;

            this.LogStartupNewInstance(eventArgs.CommandLine);
            this.application.Activate(eventArgs.CommandLine);
        }

        private void CloseCommunicationServiceHost()
        {
            try
            {
                // If Close throws, the host is aborted to force it down, and the exception is
                // rethrown to the caller.
                this.serviceHost.Close();
            }
            catch (Exception e)
            {
                Logger.Value.LogException(e, "Exception when trying to close IPC Endpoint Service Host.");
                this.serviceHost.Abort();
                throw;
            }
        }

        private void FinalizeBootstrapper()
        {
            this.bootstrapper.Stop();
            // After this the container is gone, so anything that resolves from it has to happen
            // before this call.
            this.bootstrapper = null;
        }

        private void InitializeBootstrapper()
        {
            this.bootstrapper = new AppBootstrapper();
            this.bootstrapper.Start();
        }

        private void OpenCommunicationServiceHost()
        {
            try
            {
                this.serviceHost.Open();
            }
            catch (Exception e)
            {
                Logger.Value.LogException(e, "Exception when trying to open IPC Endpoint Service Host.");
                this.serviceHost.Abort();
                throw;
            }
        }

        /// <summary>
        /// May be entered from several threads at once, such as the UI dispatcher or the thread
        /// raising UnobservedTaskException. Each call logs and aborts the host, but only the first
        /// caller shows the message box and shuts down the dispatcher.
        /// </summary>
        private void ProcessUnhandledException(Exception exception)
        {
            Logger.Value.LogException(exception);

            this.serviceHost?.Abort();

            // Example: two errors arrive together; the first swaps 0 to 1 and sees 0, so it shows
            // the box. The second sees 1 and skips it.
            if (Interlocked.CompareExchange(ref this.generalErrorHandled, 1, 0) == 0)
            {
                try
                {
                    MessageBox.Show("The error has been recorded. Please restart the application. If the error persists, please reinstall the application using repair mode or contact your technical support.", "General error");
                }
                catch (Exception e)
                {
                    Logger.Value.LogException(e);
                }
                finally
                {
                    // Application.Current is null when the failure came before App was
                    // constructed, for example when the HcpData check throws, and then no
                    // dispatcher shutdown is invoked.
                    Application.Current?.Dispatcher.InvokeShutdown();
                }
            }
        }

        private void RegisterUnhandledApplicationExceptions()
        {
            // Registering twice would subscribe two handlers, so a leftover registration is
            // treated as an internal error.
            if (this.applicationOnDispatcherUnhandledException != null)
            {
                throw new Exception("INTERNAL ERROR: _applicationOnDispatcherUnhandledException should be null.");
            }

            this.applicationOnDispatcherUnhandledException = (sender, args) => { this.ProcessUnhandledException(args.Exception); };
            this.application.DispatcherUnhandledException += this.applicationOnDispatcherUnhandledException;
        }

        private void RegisterUnhandledExceptions()
        {
            if (this.currentDomainOnUnhandledException != null)
            {
                throw new Exception("INTERNAL ERROR: _currentDomainOnUnhandledException should be null.");
            }

            if (this.currentDispatcherOnUnhandledException != null)
            {
                throw new Exception("INTERNAL ERROR: _currentDispatcherOnUnhandledException should be null.");
            }

            if (this.taskSchedulerOnUnobservedTaskException != null)
            {
                throw new Exception("INTERNAL ERROR: _taskSchedulerOnUnobservedTaskException should be null.");
            }

            this.currentDomainOnUnhandledException = (sender, args) => { this.ProcessUnhandledException((Exception)args.ExceptionObject); };
            this.currentDispatcherOnUnhandledException = (sender, args) => { this.ProcessUnhandledException(args.Exception); };
            this.taskSchedulerOnUnobservedTaskException = (sender, args) => { this.ProcessUnhandledException(args.Exception); };

            AppDomain.CurrentDomain.UnhandledException += this.currentDomainOnUnhandledException;
            // Dispatcher.CurrentDispatcher is the dispatcher of the calling thread, so
            // unregistering must happen on this same thread to remove the handler from the same
            // dispatcher.
            Dispatcher.CurrentDispatcher.UnhandledException += this.currentDispatcherOnUnhandledException;
            // This event is raised when a faulted task whose exception was never observed is
            // finalized, usually on the finalizer thread.
            TaskScheduler.UnobservedTaskException += this.taskSchedulerOnUnobservedTaskException;
        }

        private void UnregisterUnhandledApplicationExceptions()
        {
            // Unhooking must follow a matching register call; a null field means the calls ran out
            // of order.
            if (this.applicationOnDispatcherUnhandledException == null)
            {
                throw new Exception("INTERNAL ERROR: _applicationOnDispatcherUnhandledException cannot be null.");
            }

            this.application.DispatcherUnhandledException -= this.applicationOnDispatcherUnhandledException;
            this.applicationOnDispatcherUnhandledException = null;
        }

        private void UnregisterUnhandledExceptions()
        {
            if (this.currentDomainOnUnhandledException == null)
            {
                throw new Exception("INTERNAL ERROR: _currentDomainOnUnhandledException cannot be null.");
            }

            if (this.currentDispatcherOnUnhandledException == null)
            {
                throw new Exception("INTERNAL ERROR: _currentDispatcherOnUnhandledException cannot be null.");
            }

            if (this.taskSchedulerOnUnobservedTaskException == null)
            {
                throw new Exception("INTERNAL ERROR: _taskSchedulerOnUnobservedTaskException cannot be null.");
            }

            // The same delegate instances stored at registration are removed, which is why the
            // fields are kept.
            AppDomain.CurrentDomain.UnhandledException -= this.currentDomainOnUnhandledException;
            Dispatcher.CurrentDispatcher.UnhandledException -= this.currentDispatcherOnUnhandledException;
            TaskScheduler.UnobservedTaskException -= this.taskSchedulerOnUnobservedTaskException;

            this.currentDomainOnUnhandledException = null;
            this.currentDispatcherOnUnhandledException = null;
            this.taskSchedulerOnUnobservedTaskException = null;
        }

        private void LogStartup(IReadOnlyCollection<string> commandLine)
        {
            var userTrackingInfo = this.bootstrapper.Container.Resolve<IUserTrackingInfo>();
            var unifiedDataRepository = this.bootstrapper.Container.Resolve<IUnifiedDataRepository>();

            // The telemetry user is initialised before the first TraceUser call that carries the
            // user id.
            TelemetryLogging.InitialiseUser(userTrackingInfo);

            Logger.Value.TraceUser(
                userTrackingInfo.UserId,
                StartupAction,
                "Application starting up",
                LifetimeCategory,
                new KeyValuePair<string, object>("Command line", string.Join(" ", commandLine)),
                new KeyValuePair<string, object>("Region", userTrackingInfo.Region),
                new KeyValuePair<string, object>("OS", userTrackingInfo.System),
                new KeyValuePair<string, object>("Processor", userTrackingInfo.Processor),
                new KeyValuePair<string, object>("Memory", userTrackingInfo.Memory),
                new KeyValuePair<string, object>("Screens", userTrackingInfo.Screens),
                new KeyValuePair<string, object>("UICulture", unifiedDataRepository.HcpData.ApplicationCulture),
                new KeyValuePair<string, object>("ContentCulture", unifiedDataRepository.HcpData.ContentCulture),
                new KeyValuePair<string, object>("Units", unifiedDataRepository.HcpData.SceneUnits));
        }

        private void LogStartupNewInstance(IReadOnlyCollection<string> commandLine)
        {
            var userTrackingInfo = this.bootstrapper.Container.Resolve<IUserTrackingInfo>();

            // Only the command line is recorded for a repeat launch; the system details were
            // already logged by the first instance.
            Logger.Value.TraceUser(
                userTrackingInfo.UserId,
                StartupNewInstanceAction,
                "Startup while another instance is present",
                LifetimeCategory,
                new KeyValuePair<string, object>("Command line", string.Join(" ", commandLine)));
        }

        private void LogShutdown()
        {
            var userTrackingInfo = this.bootstrapper.Container.Resolve<IUserTrackingInfo>();
            var mainWindowVm = this.bootstrapper.Container.Resolve<MainWindowVm>();
            // The as cast yields null when the container's view model is of another type, and the
            // chain below then logs the literal "null".
            var mainContainerVm = mainWindowVm.MainContainer.ViewModel as MainContainerVm;

            Logger.Value.TraceUser(
                userTrackingInfo.UserId,
                ShutdownAction,
                "Application shutting down",
                LifetimeCategory,
                new KeyValuePair<string, object>("Last page used", mainContainerVm?.CurrentPageVm?.ViewModel.ToString() ?? "null"));
        }
    }
}
