/*
 * Drives application startup and shutdown from the dependency-injection bootstrapper base class.
 * The constructor installs assembly-load redirects, enforces a single running instance and shows
 * the splash screen. CreateShell then sets up services, the state machine and the office
 * connection before the shell window is built. Startup finishes when the office setup and the
 * state machine's request to show the main window have both happened, whichever comes last. Timing
 * entries gathered along the way are written to the log once the shell is initialized. Shutdown
 * runs through the shell's Closing event, which is vetoed unless the status is already Closing or
 * Closed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;
using Syrora.MpConfig;
using DryIoc;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.StateMachineEngine;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using ApplicationSettings = Galmeria.Phoenix.Application.ApplicationCore.Settings;

namespace Galmeria.Phoenix.Application.Bootstrapper
{
    public class PhoenixBootstrapper : DryIocBootstrapper
    {
        /// <summary>
        /// One redirect rule: an assembly request that matches NameToResolve is answered with an
        /// assembly whose simple name is NameToRedirectTo.
        /// </summary>
        private struct AssemblyResolutionData
        {
            public string NameToResolve { get; set; }

            /// <summary>
            /// When true, the requested assembly's full display name must equal NameToResolve;
            /// otherwise only its simple name is compared.
            /// </summary>
            public bool MatchFullName { get; set; }

            public string NameToRedirectTo { get; set; }
        }

        /// <summary>
        /// Hooks the default load context's Resolving event, which is raised only after normal
        /// probing fails, and answers requests with the first matching rule.
        /// </summary>
        private sealed class CustomAssemblyResolverHack : IDisposable
        {
            private readonly AssemblyResolutionData[] assemblyResolutionData;

            public CustomAssemblyResolverHack(AssemblyResolutionData[] namesToResolve)
            {
                AssemblyLoadContext.Default.Resolving += OnResolving;
                this.assemblyResolutionData = namesToResolve;
            }

            /// <summary>
            /// Rules are checked in array order and the first match decides the result, even when
            /// that result is null. A request that matches no rule returns null, so the failed load
            /// stays failed.
            /// </summary>
            private Assembly OnResolving(AssemblyLoadContext loadContext, AssemblyName assemblyName)
            {
                bool IsMatch(AssemblyName name, AssemblyResolutionData assemblyResolutionData)
                {
                    if (assemblyResolutionData.MatchFullName)
                    {
                        return assemblyName.FullName == assemblyResolutionData.NameToResolve;
                    }

                    return assemblyName.Name == assemblyResolutionData.NameToResolve;
                }

                foreach (AssemblyResolutionData data in this.assemblyResolutionData)
                {
                    if (IsMatch(assemblyName, data))
                    {
                        // An assembly that is already loaded under the target simple name is
                        // preferred, so a second copy is not loaded from disk.
                        Assembly result = AppDomain.CurrentDomain.GetAssemblies()
                            .FirstOrDefault(a => a.GetName().Name == data.NameToRedirectTo);

                        if (result == null)
                        {
                            // Fallback path: a file named after the target, with a .dll extension,
                            // in the directory of the assembly that holds PhoenixBootstrapper.
                            string assemblyLocation = Path.Combine(
                                Path.GetDirectoryName(typeof(PhoenixBootstrapper).Assembly.Location),
                                data.NameToRedirectTo + ".dll");
                            if (File.Exists(assemblyLocation))
                            {
                                return Assembly.LoadFile(assemblyLocation);
                            }
                        }

                        // Reached when a loaded assembly was found, or when neither a loaded
                        // assembly nor the file exists; in the second case null is returned.
                        return result;
                    }
                }

                return null;
            }

            /// <summary>
            /// Detaches the handler, so requests made after this point are no longer redirected.
            /// </summary>
            public void Dispose()
            {
                AssemblyLoadContext.Default.Resolving -= OnResolving;
            }
        }

        private const string ComponentName = "Bootstrapper";
        private const string CurrentStateMachineDefinition = "StandardFittingStateMachineDefinition";
        /// <summary>
        /// Used for every elapsed time in the startup log; for example 1.5 seconds is written as
        /// 00:00:01.500000.
        /// </summary>
        private const string TimeFormat = @"dd\:mm\:ss\.ffffff";
        /// <summary>
        /// Seconds measured on bootstrapStopwatch; a startup at or above this value is reported as
        /// suspicious.
        /// </summary>
        private const int SuspiciousStartupTimeThreshold = 30;

        private IApplicationStateMachineEngine stateMachine;
        private IEventAggregator eventAggregator;
        private readonly UnhandledExceptionHandler exceptionHandler;

        private readonly SplashScreenWrapper splashScreen = new SplashScreenWrapper();
        private IApplicationStatusController statusController;
        private IQueryComponentConfiguration componentConfiguration;
        private ICCSCapabilitiesPreloader capabilitiesPreloader;

        private IOfficeSetup officeSetup;
        private readonly CustomAssemblyResolverHack customAssemblyResolver;

        private IPhoenixVersion phoenixVersion;
        private readonly Lazy<LocalizationSupport> localizationSupport;

        /// <summary>
        /// Guards officeReady, stateMachineReady and initializationDone, so the state machine is
        /// started only once, whichever thread completes the last precondition.
        /// </summary>
        private readonly object lockObject = new object();

        private bool officeReady;
        private bool stateMachineReady;
        /// <summary>
        /// Field initializers run before the constructor body, so this is the gap between the
        /// process start and the creation of the bootstrapper.
        /// </summary>
        private readonly TimeSpan appProcessCreationTime = DateTime.Now - Process.GetCurrentProcess().StartTime;

        private PcsBackgroundChecker pcsBackgroundChecker;

        /// <summary>
        /// Guards startupLog, which AddStartupLog, DumpStartupLog and LogSuspiciousEventIfNeeded
        /// all use.
        /// </summary>
        private readonly object startupLogLocker = new object();
        private readonly Stopwatch bootstrapStopwatch = new Stopwatch();
        private readonly List<string> startupLog = new List<string>();
        /// <summary>
        /// Set once the state machine has been started; it blocks a second Start call.
        /// </summary>
        private bool initializationDone;

        internal bool RequestRestart { get; set; }

        /// <summary>
        /// Order matters: the resolver is installed first so later loads, including the splash
        /// screen's, can be redirected, and the stopwatch is restarted before the first
        /// AddStartupLog call.
        /// </summary>
        public PhoenixBootstrapper()
        {
            // Only the extension is stripped, so the rule matches requests by the simple name
            // Phoenix.Application.SplashScreen and redirects that name to itself.
            string assemblyLocation = Path.GetFileNameWithoutExtension("Phoenix.Application.SplashScreen.dll");
            string baseSplashAssemblyLocation = Path.GetFileNameWithoutExtension("Phoenix.Application.SplashScreenBase.dll");
            this.customAssemblyResolver = new CustomAssemblyResolverHack(new[]
            {
                new AssemblyResolutionData
                {
                    NameToResolve = "Microsoft.AspNet.SignalR.Client, Version=2.4.3.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35",
                    MatchFullName = true,
                    NameToRedirectTo = "Microsoft.AspNet.SignalR.Client"
                },
                new AssemblyResolutionData
                {
                    NameToResolve = assemblyLocation,
                    NameToRedirectTo = assemblyLocation
                },
                new AssemblyResolutionData
                {
                    NameToResolve = baseSplashAssemblyLocation,
                    NameToRedirectTo = baseSplashAssemblyLocation
                },
            });

            // Every startup-log time and the bootstrap time are measured from this restart.
            this.bootstrapStopwatch.Restart();

            // Built on first use; before that, only a path that reports an error needs it.
            this.localizationSupport = new Lazy<LocalizationSupport>();
            this.InitializeSingleInstanceHandler();

            // When another instance holds the mutex, that instance is brought to the front and
            // this process ends with exit code 1. The return only skips the rest of the
            // constructor, because Exit already ends the process.
            if (!SingleInstanceHandler.ZeroInstanceRunningOnMachine())
            {
                SingleInstanceFocusHandler.TryBringRunningInstanceToFront();
                this.ReportErrorAndExit("String.PhoenixBootstrapper.ApplicationAlreadyRunning", MessageBoxImage.Warning);
                return;
            }

            // The callback closes the splash screen without a performance sensor.
            this.exceptionHandler = new UnhandledExceptionHandler(() => this.CloseSplashScreen(null));

            this.ShowSplashScreen();
        }

        /// <summary>
        /// InitializeApplicationServices runs before the shell factory is resolved, so services,
        /// the state machine and the office are ready before the window exists.
        /// </summary>
        protected override DependencyObject CreateShell()
        {
            this.AddStartupLog("START", nameof(CreateShell));
            this.splashScreen.SetReferencePoint();
            this.InitializeApplicationServices();

            using ((base.Logging).CreatePerformanceSensor(nameof(PhoenixBootstrapper), nameof(this.CreateShell)))
            {                
                var shell = base.Container.Resolve<IShellFactory>().CreateShell();
                this.AddStartupLog("END", nameof(CreateShell));
                // Milliseconds from the constructor's stopwatch restart to the moment the shell is
                // created.
                base.Logging.Info($"[Bootstrapper] CreateShellOffsetMs: {bootstrapStopwatch.ElapsedMilliseconds}");
                return shell;
            }
        }

        /// <summary>
        /// Registers the window handlers and makes the shell the application's main window. The
        /// state machine later shows that window through Application.Current.MainWindow.
        /// </summary>
        protected override void InitializeShell()
        {
            this.AddStartupLog("START", nameof(InitializeShell));
            this.splashScreen.SetReferencePoint();

            Window shell = (Window)base.Shell;
            shell.ContentRendered += this.ShellContentRendered;
            shell.Loaded += this.ShellLoaded;
            shell.Closing += this.ShellClosing;
            // Without this, OnStateMachineStateChanged would find no main window and would never
            // set stateMachineReady, so the state machine would never start.
            System.Windows.Application.Current.MainWindow = shell;
            this.AddStartupLog("END", nameof(InitializeShell));
            
            // Must run before DumpStartupLog, because the dump clears the startupLog list that the
            // suspicious-startup report sends.
            this.LogSuspiciousEventIfNeeded();
            this.DumpStartupLog();
        }

        /// <summary>
        /// The key is resolved through localization and shown in a modal box, then the process ends
        /// with exit code 1.
        /// </summary>
        private void ReportErrorAndExit(string resourceKey, MessageBoxImage boxImage)
        {
            string message = this.localizationSupport.Value.GetString(resourceKey);
            this.ShowMessageBox(message, boxImage);
            this.Exit();
        }

        private void ShowMessageBox(string message, MessageBoxImage boxImage)
        {
            MessageBox.Show(
                message,
                string.Empty,
                MessageBoxButton.OK,
                boxImage,
                MessageBoxResult.OK,
                MessageBoxOptions.DefaultDesktopOnly);
        }

        /// <summary>
        /// CloseSplashScreen detaches SplashScreenClosed first, so closing the splash here does not
        /// trigger its exit with code 0. Releasing the single-instance mutex lets a new instance
        /// start.
        /// </summary>
        private void Exit()
        {
            this.splashScreen.SaveProgressDataOnClose(false);
            this.CloseSplashScreen(null);
            SingleInstanceHandler.Release();
            System.Environment.Exit(1);
        }

        /// <summary>
        /// Produces entries such as "START:" followed by the time right-aligned to 24 characters,
        /// then "(Bootstrapper)" and the message.
        /// </summary>
        protected override void AddStartupLog(string prefix, string message)
        {
            lock (this.startupLogLocker)
            {
                string log = string.Format("{0}:{1,24} ({2}) {3}", prefix, this.bootstrapStopwatch.Elapsed.ToString(TimeFormat, CultureInfo.InvariantCulture), ComponentName, message);
                this.startupLog.Add(log);
            }
        }

        /// <summary>
        /// Writes the version details, then every buffered entry in order, then empties the buffer
        /// so a later dump repeats nothing. Nothing is written while the logging service is null.
        /// </summary>
        private void DumpStartupLog()
        {
            if ((base.Logging) != null)
            {
                lock (this.startupLogLocker)
                {
                    LogPhoenixVersion();
                    foreach (var logEntry in this.startupLog)
                    {
                        (base.Logging).Info($"{logEntry}");
                    }

                    this.startupLog.Clear();
                }
            }
        }

        private void LogPhoenixVersion()
        {
            if (phoenixVersion != null)
            {
                (base.Logging).Info($"[{ComponentName}] Phoenix Version: {phoenixVersion.Version}");
                if (!string.IsNullOrWhiteSpace(phoenixVersion.PatchVersion))
                {
                    (base.Logging).Info($"[{ComponentName}] Phoenix PatchVersion: {phoenixVersion.PatchVersion}");
                }
                (base.Logging).Info($"[{ComponentName}] Phoenix MarketVersion: {phoenixVersion.MarketVersion}");
                (base.Logging).Info($"[{ComponentName}] Phoenix TitleMarketVersion: {phoenixVersion.TitleMarketVersion}");
                if (phoenixVersion.HasExpiryDate)
                {
                    (base.Logging).Info($"[{ComponentName}] Phoenix ExpiryDate: {phoenixVersion.ExpiryDate}");
                }
            }
            else
            {
                (base.Logging).Info($"[{ComponentName}] phoenixVersion is not available");
            }
        }

        /// <summary>
        /// The order of steps matters. The status controller and the other dependencies are
        /// resolved before the exception handler is initialized and before the status is set to
        /// Starting, which is a no-op while the controller is null. The state machine is
        /// initialized before the office is, and the fitting session marks the office as ready
        /// before StartStateMachineIfReady runs. That call starts the state machine only if the
        /// main-window request has already arrived.
        /// </summary>
        private void InitializeApplicationServices()
        {
            this.AddStartupLog("START", nameof(InitializeApplicationServices));
            this.capabilitiesPreloader = base.Container.Resolve<ICCSCapabilitiesPreloader>();
            this.componentConfiguration = base.Container.Resolve<IQueryComponentConfiguration>();

            this.phoenixVersion = base.Container.Resolve<IPhoenixVersion>();

            this.eventAggregator = base.Container.Resolve<IEventAggregator>();
            this.exceptionHandler.CloseAfterException += this.OnCloseAfterException;
            this.exceptionHandler.RecoverAfterException += this.OnRecoverAfterException;

            this.statusController = base.Container.Resolve<IApplicationStatusController>();
            var actionQueue = base.Container.Resolve<IActionQueue>();
            var conditionCatalog = base.Container.Resolve<IConditionCatalog>();
            this.exceptionHandler.Initialize((base.Logging).CreateLogging<UnhandledExceptionHandler>(), this.statusController, this.eventAggregator, actionQueue, conditionCatalog);
            ShutdownCommand.Register();
            MenuDropAlignment.EnsureStandardAlignment();
            ServiceLocator.Current.GetInstance<ICommandCatalog>().RegisterCommand(new RestartCommand(this));

            this.SetApplicationStatus(ApplicationStatus.Starting);
            PhoenixSystemEvent.EventAggregator = base.Container.Resolve<Prism.Events.IEventAggregator>();

            // Reads ExpiryDate from the resolved version object, so phoenixVersion must be
            // resolved before this call.
            ExpiryDateHandler.RegisterExpiryDateCondition(conditionCatalog, phoenixVersion.ExpiryDate);
            this.PreloadCCSCapabilities();
            this.InitializePcsBackgroundCheck();
            this.InitializeStateMachine();
            this.splashScreen.SetReferencePoint();
            this.InitializeOffice();

            this.InitializeBootstrapperFittingSession();
            this.StartStateMachineIfReady();
            this.LogBootstrapTime();
            this.LogProcessCreationTime();
            this.splashScreen.SetReferencePoint();
            this.AddStartupLog("END", nameof(InitializeApplicationServices));
        }

        private void InitializeOffice()
        {
            AddStartupLog("START", nameof(InitializeOffice));
            // The office setup is built by hand from container services. Its connection key is
            // later read by the fitting session and by CleanUp.
            this.officeSetup = new OfficeSetup(
                (base.Container).Resolve<IOfficeSystemManager>(), (base.Container).Resolve<IDbInitialization>(), this.eventAggregator,
                (base.Container).Resolve<IQueryVariabilityModel>(), (base.Container).Resolve<IConditionCatalog>(), (base.Logging).CreateLogging<OfficeSetup>(),
                this.componentConfiguration, (base.Container).Resolve<OfficeToRemAdapter>());
            try
            {
                this.officeSetup.InitializeOffice();
            }
            catch (OfficeInitializationException ex)
            {
                // The exception message is passed as the resource key for the localized text, and
                // the process then ends.
                this.ReportErrorAndExit(ex.Message, MessageBoxImage.Error);
            }
            finally
            {
                AddStartupLog("END", nameof(InitializeOffice));
            }
        }

        /// <summary>
        /// Creates a fitting context with a new GUID as the session id. A session is opened only
        /// when the office is connected, and the context then adopts the active client, if there is
        /// one.
        /// </summary>
        private void InitializeBootstrapperFittingSession()
        {
            AddStartupLog("START", nameof(InitializeBootstrapperFittingSession));
            FittingContext fittingContext =
                new FittingContext(this.officeSetup.ConnectionKey, null, Guid.NewGuid().ToString());

            if (this.officeSetup.ConnectionKey.ConnectionStatus == OfficeConnectionStatus.Connected)
            {
                (base.Logging).Info($"[{ComponentName}] opening session...");
                (base.Container).Resolve<ISessionManager>().StartFittingSession(
                    fittingContext.FittingSessionId,
                    fittingContext.OfficeConnection.ToString(),
                    this.phoenixVersion.Version);
            }

            // Marks the office as ready under the shared lock, alongside stateMachineReady, so the
            // start check sees a consistent pair.
            lock (this.lockObject)
            {
                this.officeReady = true;
                if (this.officeSetup.ConnectionKey.ConnectionStatus == OfficeConnectionStatus.Connected)
                {
                    this.officeSetup.ResetEvents();
                    OfficeClientRepositorySummary repositorySummary = (base.Container).Resolve<IOfficeClientManager>()
                        .LoadClientRepositorySummary(this.officeSetup.ConnectionKey);
                    if (repositorySummary.HasActiveClient)
                    {
                        // The returned context replaces the local one, so the client id reaches
                        // SetNewContext below.
                        fittingContext = fittingContext.WithClientId(repositorySummary.ActiveClientId);
                    }
                }
            }

            (base.Container).Resolve<IFittingContextController>().SetNewContext(fittingContext);
            AddStartupLog("END", nameof(InitializeBootstrapperFittingSession));
        }

        /// <summary>
        /// Resolves the engine, subscribes to its status changes and initializes it from the
        /// StandardFittingStateMachineDefinition configuration document. A second call returns
        /// early once an engine exists.
        /// </summary>
        private void InitializeStateMachine()
        {
            AddStartupLog("START", nameof(InitializeStateMachine));
            using ((base.Logging).CreatePerformanceSensor(nameof(PhoenixBootstrapper), nameof(this.InitializeStateMachine)))
            {
                if (this.stateMachine != null)
                {
                    (base.Logging).Error($"[{ComponentName}] no state machine is there");
                    return;
                }

                this.stateMachine = base.Container.Resolve<IApplicationStateMachineEngine>();
                this.stateMachine.StatusChanged += this.OnStateMachineStatusChanged;
                XElement stateMachineDefinition = this.componentConfiguration.GetConfigurationDocument("StateMachineEngine", PhoenixBootstrapper.CurrentStateMachineDefinition);
                stateMachine.Initialize(stateMachineDefinition);
            }
            AddStartupLog("END", nameof(InitializeStateMachine));
        }

        /// <summary>
        /// Status changes are marshalled to the application's dispatcher because the handling code
        /// shows the main window. Without an application object, the handler runs on the caller's
        /// thread.
        /// </summary>
        private void OnStateMachineStatusChanged(object sender, StatusChangedEventArgs e)
        {
            Dispatcher mainDispatcher = System.Windows.Application.Current?.Dispatcher;
            if (mainDispatcher != null)
            {
                mainDispatcher.InvokeAsync(
                    () => this.OnStateMachineStateChanged(e.Status));
            }
            else
            {
                this.OnStateMachineStateChanged(e.Status);
            }
        }

        /// <summary>
        /// WaitingForMainWindowShow shows the window and may start the machine; Running marks the
        /// application as Started; Done begins shutdown. Faulted only records the state and logs an
        /// error.
        /// </summary>
        private void OnStateMachineStateChanged(StateMachineStatus status)
        {
            (base.Logging).Info($"[{ComponentName}] State machine status: {status}");
            switch (status)
            {
                case StateMachineStatus.WaitingForMainWindowShow:
                    lock (this.lockObject)
                    {
                        // The lock is re-entrant, so StartStateMachineIfReady can take it again
                        // below on the same thread.
                        this.exceptionHandler.StateMachineEngineIsRunning = false;
                        this.eventAggregator.Publish(new UserFlowReadyEvent { IsReady = true });
                        if (System.Windows.Application.Current.MainWindow != null)
                        {
                            try
                            {
                                System.Windows.Application.Current.MainWindow.Show();
                                // Set only after Show succeeds; if Show throws, a general error is
                                // shown and the process ends with code 1.
                                this.stateMachineReady = true;
                                this.StartStateMachineIfReady();
                            }
                            catch (Exception ex)
                            {
                                (base.Logging).Error(ex.Message, ex);
                                this.ShowMessageBox(this.localizationSupport.Value.GetString("String.PhoenixBootstrapper.GeneralError"), MessageBoxImage.Error);
                                this.Exit();
                            }
                        }
                    }
                    break;
                case StateMachineStatus.Running:
                    this.exceptionHandler.StateMachineEngineIsRunning = true;
                    this.SetApplicationStatus(ApplicationStatus.Started);
                    (base.Logging).Info("END:{0,24} ({1}) {2} ", this.bootstrapStopwatch.Elapsed.ToString(TimeFormat, CultureInfo.InvariantCulture), ComponentName, "StateMachineStatus.Running");
                    break;
                case StateMachineStatus.Faulted:
                    this.exceptionHandler.StateMachineEngineIsRunning = false;
                    (base.Logging).Error("The application state machine is the faulted state");
                    break;
                case StateMachineStatus.Done:
                    this.exceptionHandler.StateMachineEngineIsRunning = false;
                    this.StopApplication();
                    break;
            }
        }

        /// <summary>
        /// Setting Closing before closing the window makes ShellClosing accept the close and run
        /// CleanUp. The container is disposed only after that cleanup has returned.
        /// </summary>
        private void StopApplication()
        {
            this.SetApplicationStatus(ApplicationStatus.Closing);
            System.Windows.Application.Current?.MainWindow?.Close();
            (base.Container)?.Dispose();
        }

        /// <summary>
        /// Runs from two paths, the end of service setup and the main-window request, and only the
        /// later of the two finds both flags true. Example: if the office is ready first, this call
        /// does nothing, and the WaitingForMainWindowShow handler starts the engine later.
        /// </summary>
        private void StartStateMachineIfReady()
        {
            lock (this.lockObject)
            {
                if (this.officeReady && this.stateMachineReady && this.initializationDone == false)
                {
                    (base.Logging).Info($"[{ComponentName}] Start state machine");
                    this.initializationDone = true;
                    this.stateMachine.Start();
                }
            }
        }

        /// <summary>
        /// Replays a disconnect request event that the office setup cached during startup, then
        /// clears it so it is published only once.
        /// </summary>
        protected override void PerformPostStartUpActions()
        {
            base.PerformPostStartUpActions();

            if (this.officeSetup.CachedNoahDisconnectRequestEvent != null)
            {
                this.eventAggregator.Publish(this.officeSetup.CachedNoahDisconnectRequestEvent);
                this.officeSetup.CachedNoahDisconnectRequestEvent = null;
            }
        }

        /// <summary>
        /// One-shot handler: it detaches itself and closes the splash screen inside a performance
        /// sensor that measures the close.
        /// </summary>
        private void ShellContentRendered(object sender, EventArgs e)
        {
            ((Window)base.Shell).ContentRendered -= this.ShellContentRendered;
            this.splashScreen.SetReferencePoint();

            using (IPerformanceSensor splashScreenSensor =
                   (base.Logging).CreatePerformanceSensor("ContainersInitialization", "SplashScreen"))
            {
                this.CloseSplashScreen(splashScreenSensor);
            }
        }

        private void ShellLoaded(object sender, RoutedEventArgs e)
        {
            ((Window)base.Shell).Loaded -= this.ShellLoaded;
            this.splashScreen.SetReferencePoint();
        }

        /// <summary>
        /// Closing is allowed only once the status is Closing or Closed; any other close, or a
        /// missing status controller, is cancelled. When closing is allowed, cleanup runs, and if a
        /// restart was requested the same executable is started again.
        /// </summary>
        private void ShellClosing(object sender, CancelEventArgs eventArgs)
        {
            if (this.IsApplicationAlreadyClosing())
            {
                this.CleanUp();

                if (this.RequestRestart)
                {
                    var startInfo = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName);
                    // The first command-line element is the program itself, so only the real
                    // arguments are passed on.
                    foreach (string argument in System.Environment.GetCommandLineArgs().Skip(1))
                    {
                        startInfo.ArgumentList.Add(argument);
                    }

                    Process.Start(startInfo);
                }
            }
            else
            {
                eventArgs.Cancel = true;
            }
        }

        /// <summary>
        /// The state machine is detached and stopped first, so no status events arrive during
        /// teardown. The session, office, dispatchers and action queue are shut down after it. Any
        /// failure is logged, and the single-instance mutex is released regardless.
        /// </summary>
        private void CleanUp()
        {
            try
            {
                (base.Logging).Info($"[{ComponentName}] closing application...");
                if (this.stateMachine != null)
                {
                    this.stateMachine.StatusChanged -= OnStateMachineStatusChanged;
                    this.stateMachine.Stop();
                    this.stateMachine.Dispose();
                    this.stateMachine = null;
                }

                (base.Logging).Info($"[{ComponentName}] state machine is down...");

                // now shut down the rest of the application
                FittingContext fittingContext = (base.Container).Resolve<IFittingContextController>().GetCurrentContext();
                (base.Container).Resolve<ISessionManager>().CloseSession(fittingContext.FittingSessionId);
                (base.Logging).Info($"[{ComponentName}] session closed...");

                this.officeSetup.Dispose();

                ServiceLocator.Current.GetInstance<IViewController>().ShutdownDispatchers();

                // ReturnDefault yields null instead of throwing when no action queue is
                // registered.
                IActionQueue actionQueue = (base.Container).Resolve<IActionQueue>(IfUnresolved.ReturnDefault);
                if (actionQueue != null)
                {
                    actionQueue.Stop();
                    (base.Logging).Info($"[{ComponentName}] actionQueue stopped...");
                }
            }
            catch (Exception ex)
            {
                (base.Logging).Error("CleanUp -> Outer Catch.", ex);
            }
            finally
            {
                SingleInstanceHandler.Release();
            }

            (base.Logging).Info($"[{ComponentName}] CleanUp done");
        }

        private void SetApplicationStatus(ApplicationStatus status)
        {
            this.statusController?.ChangeStatus(status);
        }

        /// <summary>
        /// Returns false when no status controller exists yet, which makes ShellClosing cancel the
        /// close.
        /// </summary>
        private bool IsApplicationAlreadyClosing()
        {
            if (this.statusController != null)
            {
                ApplicationStatus currentStatus = this.statusController.Status;
                return currentStatus == ApplicationStatus.Closing || currentStatus == ApplicationStatus.Closed;
            }

            return false;
        }

        /// <summary>
        /// Skipped when the DisableSingleInstanceRunningCheck setting is "true" in any letter case.
        /// Otherwise the mutex name is the uppercased file name of the assembly, without extension,
        /// plus a fixed suffix.
        /// </summary>
        private void InitializeSingleInstanceHandler()
        {
            if (ConfigurationManager.AppSettings["DisableSingleInstanceRunningCheck"]?.ToLower() == "true")
            {
                return;
            }
            AddStartupLog("START", nameof(InitializeSingleInstanceHandler));
            var processName = Path.GetFileNameWithoutExtension(typeof(PhoenixBootstrapper).Assembly.Location).ToUpper(CultureInfo.InvariantCulture);
            SingleInstanceHandler.ObtainMutexes(new[]
            {
                processName + "_B4960E46-7E8E-4177-B8EE-C2FBD3F2BAC1"
            });
            AddStartupLog("END", nameof(InitializeSingleInstanceHandler));
        }

        private void PreloadCCSCapabilities()
        {
            this.AddStartupLog("START", nameof(PreloadCCSCapabilities));
            this.capabilitiesPreloader.PreloadCCSCapabilities();
            this.AddStartupLog("END", nameof(PreloadCCSCapabilities));
        }

        /// <summary>
        /// A missing UsePCS setting counts as "true", and any other value disables the check. A
        /// missing interval falls back silently to 3600 seconds. A non-numeric value such as "abc"
        /// logs a warning and also uses 3600 seconds, while "120" gives 120 seconds.
        /// </summary>
        private void InitializePcsBackgroundCheck()
        {
            string usePcsSetting = ConfigurationManager.AppSettings["UsePCS"]?.ToLower() ?? "true";
            if (usePcsSetting == "true")
            {
                AddStartupLog("START", nameof(InitializePcsBackgroundCheck));
                string updateIntervalString = ConfigurationManager.AppSettings["PcsUpdateInterval"];
                bool updateIntervalDefined = Int32.TryParse(updateIntervalString, out int updateIntervalValue);
                if (!String.IsNullOrEmpty(updateIntervalString) && !updateIntervalDefined)
                {
                    base.Logging.Warn($"{nameof(ApplicationSettings.PcsUpdateInterval)} value '{updateIntervalString}' is not a valid integer value.");
                }

                TimeSpan updateInterval = TimeSpan.FromSeconds(updateIntervalDefined ? updateIntervalValue : 60 * 60);
                this.pcsBackgroundChecker = (base.Container).Resolve<PcsBackgroundChecker>();
                this.pcsBackgroundChecker.Start(updateInterval, TimeSpan.FromSeconds(10.0));
                this.AddStartupLog("END", nameof(InitializePcsBackgroundCheck));
            }
        }

        /// <summary>
        /// Logs the time from the constructor's stopwatch restart to the end of service setup, and
        /// queues it in milliseconds as a usage event.
        /// </summary>
        private void LogBootstrapTime()
        {
            TimeSpan appBootstrapTime = bootstrapStopwatch.Elapsed;
            (base.Logging).Info("END:{0,24} ({1}) {2} ", appBootstrapTime.ToString(TimeFormat, CultureInfo.InvariantCulture), ComponentName, "Application services initialized (application bootstrap time)");
            (base.Container).Resolve<IApplicationUsageLogging>().DeferEvent(new ApplicationPerformanceEvent(ActionType.ApplicationInitializationTime, (long)appBootstrapTime.TotalMilliseconds));
        }

        private void LogProcessCreationTime()
        {
            (base.Logging).Info("END:{0,24} ({1}) {2} ", appProcessCreationTime.ToString(TimeFormat, CultureInfo.InvariantCulture), ComponentName, "Application process creation time");
            (base.Container).Resolve<IApplicationUsageLogging>().DeferEvent(new ApplicationPerformanceEvent(ActionType.ApplicationProcessCreationTime, (long)appProcessCreationTime.TotalMilliseconds));
        }

        /// <summary>
        /// Sends the whole startup log with the report while holding its lock, because
        /// DumpStartupLog clears the same list.
        /// </summary>
        private void LogSuspiciousEventIfNeeded()
        {
            if (bootstrapStopwatch.Elapsed.TotalSeconds >= SuspiciousStartupTimeThreshold)
            {
                IApplicationUsageLogging usageLogging = (base.Container).Resolve<IApplicationUsageLogging>();
                lock (this.startupLogLocker)
                {
                    usageLogging.TrackSuspiciousApplicationBehaviour(
                        SuspiciousApplicationBehaviourCategory.SuspiciousStartup,
                        SuspiciousApplicationBehaviourUseCase.ApplicationStartup,
                        this.startupLog
                    );
                }
            }
        }

        /// <summary>
        /// Closes the main window, releases the single-instance mutex and disposes the container
        /// after an unrecoverable exception.
        /// </summary>
        private void OnCloseAfterException(object sender, EventArgs eventArgs)
        {
            System.Windows.Application.Current?.MainWindow?.Close();
            SingleInstanceHandler.Release();
            (base.Container)?.Dispose();
        }

        /// <summary>
        /// Restores the Started status after the exception handler reports a recovery.
        /// </summary>
        private void OnRecoverAfterException(object sender, EventArgs e)
        {
            this.SetApplicationStatus(ApplicationStatus.Started);
        }

        /// <summary>
        /// Subscribes before showing, so closing the splash by any path other than
        /// CloseSplashScreen ends the process.
        /// </summary>
        private void ShowSplashScreen()
        {
            this.splashScreen.Closed += this.SplashScreenClosed;

            this.splashScreen.Show();
        }

        /// <summary>
        /// Detaches SplashScreenClosed before closing, so closing the splash from code does not end
        /// the process.
        /// </summary>
        private void CloseSplashScreen(IPerformanceSensor sensor = null)
        {
            this.splashScreen.Closed -= this.SplashScreenClosed;

            if (sensor == null)
            {
                this.splashScreen.Close();
            }
            else
            {
                this.splashScreen.Close(sensor);
            }
        }

        /// <summary>
        /// Reached only when the splash closes while still subscribed; the process then ends with
        /// exit code 0.
        /// </summary>
        private void SplashScreenClosed(object sender, EventArgs args)
        {
            System.Environment.Exit(0);
        }
    }
}
