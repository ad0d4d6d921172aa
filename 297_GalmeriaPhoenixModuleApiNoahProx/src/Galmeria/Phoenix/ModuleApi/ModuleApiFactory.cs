/*
 * Builds the IModuleApi the host uses to reach Noah through the proxy process. Create reads the
 * proxy setup/disposal timeout and the heartbeat interval from NamedPipeCommunication's
 * configuration helpers and treats both numbers as seconds. It then wires them, with the injected
 * logging services and a command-line reader, into a new ModuleApiWrapper.
 */
using Microsoft.Extensions.Logging;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.ModuleApi.NoahProxy;
using Galmeria.Phoenix.Office.NamedPipeImcProxy;

namespace Galmeria.Phoenix.ModuleApi;

[Export(typeof(IModuleApiFactory), IsSingleton = true)]
public class ModuleApiFactory : IModuleApiFactory
{
    private readonly ILogging<ModuleApiFactory> loggerFactory;
    private readonly ILoggingConfigurationProvider loggingConfigurationProvider;
    private readonly IApplicationUsageLogging applicationUsageLogging;

    [ImportingConstructor]
    public ModuleApiFactory(ILogging<ModuleApiFactory> loggerFactory, ILoggingConfigurationProvider loggingConfigurationProvider, IApplicationUsageLogging applicationUsageLogging)
    {
        this.loggerFactory = loggerFactory;
        this.loggingConfigurationProvider = loggingConfigurationProvider;
        this.applicationUsageLogging = applicationUsageLogging;
    }

    /// <summary>
    /// Each call creates a new wrapper with its own connection, even though the factory is exported
    /// as a singleton.
    /// </summary>
    public IModuleApi Create()
    {
        var timeoutForProxyConnectionSetupAndDisposal = NamedPipeCommunication.GetTimeoutForProxyConnectionSetupAndDisposalFromConfiguration();
        var heartbeatPulse = NamedPipeCommunication.GetHeartbeatFromConfiguration();

        // A configured value of 30 becomes TimeSpan.FromSeconds(30). The null-conditional on
        // loggerFactory passes a null logger when that import is missing.
        return new ModuleApiWrapper(this.loggerFactory?.CreateLogger(typeof(ModuleApiWrapper)), this.loggingConfigurationProvider, this.applicationUsageLogging,
            System.TimeSpan.FromSeconds(timeoutForProxyConnectionSetupAndDisposal), System.TimeSpan.FromSeconds(heartbeatPulse), new NoahCommandLineArgumentsProvider(new CommandLineArgumentsProvider()));
    }
}
