/*
 * Forwards IGenericActionManager calls to the service imported under the HalAccessFacade instance
 * name, and is exported as the ServiceWrapper singleton. Each call logs the session and port, then
 * passes the forwarded call, a port context and the log argument to the inherited
 * RunFunctionAsync.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.Wrappers;

[Export("ServiceWrapper", typeof (IGenericActionManager), IsSingleton = true)]
internal class GenericActionManagerWrapper : NewConnectServiceWrapperBase<IGenericActionManager>, IGenericActionManager, ILoggable
{
    /// <summary>
    /// Logging is optional, so null reaches the base when no logger is composed.
    /// </summary>
    [ImportingConstructor]
    public GenericActionManagerWrapper(
        IActionQueue actionQueue,
        [Instance("HalAccessFacade")] IGenericActionManager service,
        [Instance(IsOptional = true)] ILogging<InSituAudiometryManagerWrapper>? logging = null)
        : base(actionQueue, service, logging)
    {
    }

    /// <inheritdoc/>
    public Task<IGenericActionResponse> InvokeActionAsync(string mediumSessionId, string port, IGenericAction action)
    {
        // Only the session and port are logged, not the action.
        var logArg = Utils.LogCall(this, nameof(InvokeActionAsync), mediumSessionId, port);
        return RunFunctionAsync(
            () => Service.InvokeActionAsync(mediumSessionId, port, action),
            PortContext(mediumSessionId, port),
            logArg);
    }

    /// <inheritdoc/>
    public Task<IGenericActionResponse[]> InvokeActionsAsync(string mediumSessionId, string port, params IGenericAction[] actions)
    {
        // Any number of actions, including none, is forwarded as one array in a single service
        // call.
        var logArg = Utils.LogCall(this, nameof(InvokeActionsAsync), mediumSessionId, port);
        return RunFunctionAsync(
            () => Service.InvokeActionsAsync(mediumSessionId, port, actions),
            PortContext(mediumSessionId, port),
            logArg);
    }
}
