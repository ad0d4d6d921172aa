using Syrora.MpHal.ChipService;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel.Uda;

namespace Syrora.MpHal.WorkflowProcessor.Uda;

/// <summary>
/// Creates a context bound to one chip controller and port for a named action.
/// </summary>
internal class UdaConnectionContextFactory : IUdaConnectionContextFactory
{
    public IUdaContext Create(IChipControllerProvider chipControllerProvider, string port, string actionName, ILoggerProvider loggerProvider)
        => new ConnectionUdaContext(chipControllerProvider, port, loggerProvider, actionName);
}
