/*
 * Forwards a "ConnectionStateChanged" message by raising the publisher's connection-state event
 * for the context's port. It completes synchronously with no result package.
 */
namespace Syrora.MpHal.ChipService.RemoteAssistance;

using System.Linq;
using System.Threading.Tasks;

internal class ConnectionStateChangedFunctionExecuter
    : IFunctionExecuter<IRemoteAssistanceHcpPublisher>
{
    public Task<HalFunctionPackage?> ExecuteAsync(FunctionContext context, IRemoteAssistanceHcpPublisher parameter)
    {
        // Single() throws unless exactly one ConnectionStateFunctionArgument is present.
        var argsStatesChanged = context.Arguments
                                .OfType<ConnectionStateFunctionArgument>()
                                .Select(a => a.Value)
                                .Single();

        parameter.RaiseConnectionStateChanged(context.Port, argsStatesChanged);

        return Task.FromResult<HalFunctionPackage?>(null);
    }

    public string FunctionName { get; } = "ConnectionStateChanged";
}
