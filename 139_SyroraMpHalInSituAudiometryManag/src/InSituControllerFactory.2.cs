/*
 * Builds a fresh InSituController for each session and port, giving every controller the same
 * workflow processor, chip service and event callback handler that this factory received.
 */
namespace Syrora.MpHal.InSituAudiometryManager;

using Syrora.MpHal.ChipService;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.WorkflowProcessor;

public class InSituControllerFactory : IInSituControllerFactory
{
    private readonly IChipService _chipService;
    private readonly IInSituEventCallbackHandler _eventCallbackHandler;
    private readonly ILoggerProvider _loggerProvider;
    private readonly IWorkflowProcessor _workFlowProcessor;

    public InSituControllerFactory(IWorkflowProcessor workFlowProcessor, IChipService chipService, IInSituEventCallbackHandler eventCallbackHandler, ILoggerProvider loggerProvider)
    {
        _workFlowProcessor = workFlowProcessor;
        _chipService = chipService;
        _eventCallbackHandler = eventCallbackHandler;
        _loggerProvider = loggerProvider;
    }

    public IInSituController Create(string sessionId, string port)
    {
        // Each controller gets its own logger from the provider. Constructing the controller can
        // throw ArgumentException when the port has no detected instrument in the session.
        var logger = _loggerProvider.CreateLogger<InSituController>();
        var controller = new InSituController(sessionId, port, _workFlowProcessor, _chipService, _eventCallbackHandler, logger);

        return controller;
    }
}
