/*
 * Runs a REM module as a separate executable alongside an IMC proxy. Activate starts the proxy
 * console app and an ImcProxyServer bound to the client a subclass supplies through ImcClient. It
 * then checks the module's mutex, passes the measurement environment to RemService and launches
 * the executable found by the registry helper. Deactivate stops the client and proxy and closes
 * the launched process in the background. currentActivityState keeps the result of the last call
 * and blocks a repeated activation once it is Activated.
 */
using System.Diagnostics;
using Microsoft.Extensions.Logging;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemServiceAccessor;
using Galmeria.Phoenix.Office.NamedPipeImcProxy;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.StandaloneModule;

/// <summary>
///     This is the implementation for the Standalone REM module in order to control
///     the start of the HC executable in Imc.
/// </summary>
internal class StandaloneModule : IModuleController, ILoggable
{
    /// <summary>
    /// This one Process object is used for the launch; Dispose releases it.
    /// </summary>
    private readonly Process process = new();
    private NoahIMC2Client? client;
    private ImcProxyServer? server;
    private ModuleActivationStatus currentActivityState;
    private readonly IRemSystemManagerHelper remSystemManagerHelper;
    private readonly ILoggingConfigurationProvider loggingConfigurationProvider;

    protected StandaloneModule(IRemSystemManagerHelper remSystemManagerHelper,
        ILoggingConfigurationProvider loggingConfigurationProvider,
        ILogging? logging = null)
    {
        this.remSystemManagerHelper = remSystemManagerHelper;
        this.loggingConfigurationProvider = loggingConfigurationProvider;
        Logging = logging;
    }

    /// <summary>
    /// Subclass constructors set this from RemService. Activate casts it to NoahIMC2Client, so any
    /// other type gives the proxy server a null client.
    /// </summary>
    protected object? ImcClient { get; set; }

    public IRemService? RemService { get; protected set; }

    public ModuleActivationStatus Activate(RemLaunchConfiguration remLaunchConfiguration)
    {
        this.Log().Debug(nameof(Activate) + ": " + remLaunchConfiguration.RemModuleId + ", " +
                         remLaunchConfiguration.MeasurementEnvironment);

        if (currentActivityState is ModuleActivationStatus.Activated)
        {
            this.Log().Debug("Module already activated");
            return currentActivityState;
        }

        // Start of ImcProxy:
        try
        {
            // The proxy process name joins the console executable's name with the host app name;
            // for example, app name "X" gives "Phoenix.ImcProxy.Console.X".
            var appName = AppDomain.CurrentDomain.FriendlyName;
            ILogger logger = this.Log().CreateLogger(typeof(StandaloneModule));
            string proxyAppPath = Path.Combine(
                Path.GetDirectoryName(typeof(StandaloneModule).Assembly.Location)!, "ImcProxy",
                "Phoenix.ImcProxy.Console.exe");
            string processFriendlyName = Path.GetFileNameWithoutExtension(proxyAppPath) + "." + appName;
            int connectionSetupAndDisposalTimeoutInSeconds =
                NamedPipeCommunication.GetTimeoutForProxyConnectionSetupAndDisposalFromConfiguration();
            int heartbeatTimeoutInSeconds = NamedPipeCommunication.GetHeartbeatFromConfiguration();
            // The proxy app and the server get the same configured timeouts, converted to TimeSpan
            // for the server.
            ProxyAppController.Start(processFriendlyName, loggingConfigurationProvider.Log4NetConfigurationPath,
                connectionSetupAndDisposalTimeoutInSeconds, heartbeatTimeoutInSeconds, proxyAppPath);
            client = ImcClient as NoahIMC2Client;
            server = new ImcProxyServer(logger, TimeSpan.FromSeconds(connectionSetupAndDisposalTimeoutInSeconds),
                TimeSpan.FromSeconds(heartbeatTimeoutInSeconds));
            server.SetImcClient(client);
            server.Start(processFriendlyName, true);
        }
        catch (Exception e)
        {
            // Any failure while starting the proxy ends activation with Error, before the mutex
            // check or the launch.
            this.Log().Error("Not possible to start the ImcProxy", e);
            currentActivityState = ModuleActivationStatus.Error;
            return currentActivityState;
        }

        // Start only means that the modules HC can be started when required. It does not mean that the HC is running. Therefore so here is just a check to see if imc is locked.
        var mutexId =
            remSystemManagerHelper.GetMutexId(remLaunchConfiguration.RemModuleId);
        // An empty mutex id, from a missing registry entry or a failed lookup, skips the running
        // check.
        if (!string.IsNullOrEmpty(mutexId))
            if (remSystemManagerHelper.IsRemModuleAlreadyRunning(mutexId))
            {
                currentActivityState = ModuleActivationStatus.AlreadyRunning;
                this.Log().Debug("Module already running");
                return currentActivityState;
            }

        // RemService is assigned by subclass constructors, and the environment is set before the
        // REM executable starts.
        RemService.SetMeasurementEnvironment(remLaunchConfiguration.MeasurementEnvironment);

        // A launch needs both a registry entry for the module id and an existing file at its path;
        // otherwise the state becomes Error.
        if (remSystemManagerHelper.GetStandaloneModuleConfiguration(remLaunchConfiguration.RemModuleId, out var modulePath,
                out var commandLineArgs) && File.Exists(modulePath))
        {
            try
            {
                process.StartInfo.FileName = modulePath;
                process.StartInfo.Arguments = commandLineArgs;
                process.EnableRaisingEvents = true;
                process.Start();
                currentActivityState = ModuleActivationStatus.Activated;
                this.Log().Debug("Module activate: REM process started");
                return currentActivityState;
            }
            catch (Exception ex)
            {
                this.Log().Error("Not possible to launch REM in Standalone", ex);
            }
        }
        else
        {
            this.Log().Error("No standalone module configuration found for ModuleId: " + remLaunchConfiguration.RemModuleId);
        }

        currentActivityState = ModuleActivationStatus.Error;
        return currentActivityState;
    }

    /// <summary>
    ///     Stops the proxy and, if the module was activated, asks the REM process to close its main window.
    ///     If it has not exited within 20 seconds, the process is killed.
    /// </summary>
    public bool Deactivate(string remModuleId)
    {
        this.Log().Debug("Deactivate: " + remModuleId);
        // The client and proxy are stopped on every call, whatever the state; only an Activated
        // module has a process to close.
        client?.Stop();
        server?.Dispose();
        if (currentActivityState != ModuleActivationStatus.Activated) return true;

        // The close runs on a background task, so Deactivate returns at once and the state is
        // Deactivated before the process has exited.
        Task.Factory.StartNew(() =>
        {
            try
            {
                process.CloseMainWindow();
                // Kill is used only when the process neither exits within the wait nor reports
                // that it has exited.
                if (!(process.WaitForExit(20000) || process.HasExited))
                {
                    this.Log().Debug("Killing REM process as it is unresponsive.");
                    process.Kill();
                }
            }
            // Process already exited
            catch (InvalidOperationException ex)
            {
                this.Log().Error("Deactivation error", ex);
            }
        });

        currentActivityState = ModuleActivationStatus.Deactivated;
        return true;
    }

    /// <summary>
    /// Only the process object is released here; the proxy server is disposed in Deactivate.
    /// </summary>
    public void Dispose()
    {
        process.Dispose();
    }

    public ILogging? Logging { get; }
}
