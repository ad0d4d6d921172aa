/*
 * Standalone module variant running the IMC2 service in hidden standalone mode, with an
 * IMC2RemService that receives the progress data converter. Its IMC client is stored in ImcClient
 * for the proxy server that Activate starts.
 */
using Himsa.IMC2.DataDefinitions;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.StandaloneModule;

internal sealed class NoUiStandaloneModule : StandaloneModule
{
    public NoUiStandaloneModule(IRemProgressDataConverter remProgressDataConverter,
        IRemSystemManagerHelper remSystemManagerHelper, ILoggingConfigurationProvider loggingConfigurationProvider,
        ILogging? logging = null) : base(remSystemManagerHelper, loggingConfigurationProvider, logging)
    {
        RemService = new IMC2RemService(new IMC2Service(ShowMode.StandaloneRemHidden, logging),
            remProgressDataConverter, logging);
        ImcClient = RemService.ImcClient;
    }
}
