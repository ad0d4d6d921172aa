/*
 * Noah4 module variant that sets RemService to an IMC2 launch service in full show mode after the
 * base constructor has received the accessors, helper and logging.
 */
using Himsa.IMC2.DataDefinitions;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.Noah4Module;

internal sealed class FullUiNoah4Module : Noah4Module
{
    public FullUiNoah4Module(INoahModuleAccessor noahModuleAccessor,
        IRemSystemManagerHelper remSystemManagerHelper,
        ILogging? logging = null) : base(noahModuleAccessor, remSystemManagerHelper, logging)
    {
        RemService = new IMC2RemLaunchService(new IMC2Service(ShowMode.Noah4RemFull, logging), logging);
    }
}
