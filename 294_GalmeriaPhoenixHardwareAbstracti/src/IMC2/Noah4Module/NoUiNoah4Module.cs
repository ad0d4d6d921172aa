/*
 * A Noah4Module whose constructor supplies the REM service. It wraps an IMC2Service created with
 * ShowMode.NoWindow in an IMC2RemService. The base class leaves RemService unset, so this
 * assignment is what lets Activate use the service and its ImcClient.
 */
using Himsa.IMC2.DataDefinitions;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemServiceAccessor;
using REM = Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemServiceAccessor;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.Noah4Module
{
    internal sealed class NoUiNoah4Module : Noah4Module
    {
        internal NoUiNoah4Module(
            IRemProgressDataConverter remProgressDataConverter,
            INoahModuleAccessor noahModuleAccessor,
            IRemSystemManagerHelper remSystemManagerHelper,
            ILogging logging = null)
            : base(noahModuleAccessor, remSystemManagerHelper, logging)
        {
            var imcService = new IMC2Service(ShowMode.NoWindow, logging);
            RemService = new IMC2RemService(imcService, remProgressDataConverter, logging);
        }
    }
}
