namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

#if RELEASE
// using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacadeInterface;
// using Galmeria.Phoenix.BusinessLogic.ProgramEngineInterface;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.CoreContracts;
// using Galmeria.Phoenix.Portability;

public partial class ModuleInstaller : IModuleInstaller
{
    private static ExportContainer GetReleaseExports(IExportProvider relayIoC)
    {
        var exports = new ExportContainer();
        exports.RelayExports<ITrimmerEngineAccess>(relayIoC);

        return exports;
    }
}
#endif
