/*
 * Standalone module variant whose REM service is an IMC2 launch service in full show mode. Its IMC
 * client is exposed through ImcClient so that Activate can hand it to the proxy server.
 */
using Himsa.IMC2.DataDefinitions;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.StandaloneModule;

internal sealed class FullUiStandaloneModule : StandaloneModule
{
    public FullUiStandaloneModule(IRemSystemManagerHelper remSystemManagerHelper,
        ILoggingConfigurationProvider loggingConfigurationProvider,
        ILogging? logger = null) : base(remSystemManagerHelper, loggingConfigurationProvider, logger)
    {
        RemService = new IMC2RemLaunchService(new IMC2Service(ShowMode.Noah4RemFull, logger), logger);
        ImcClient = RemService.ImcClient;
    }
}
