/*
 * Handles "DisconnectAsync" by asking the session state to disconnect the port with the given
 * options. The port's channel id is then released even when the disconnect throws.
 */
namespace Syrora.MpHal.ChipService.RemoteAssistance;

using System;
using System.Linq;
using System.Threading.Tasks;

internal class DisconnectFunctionExecuter : IFunctionExecuter<IRemoteAssistanceEndUserTransport>
{
    public async Task<HalFunctionPackage?> ExecuteAsync(FunctionContext context, IRemoteAssistanceEndUserTransport parameter)
    {
        var disconnectOptionsArg = context.Arguments.OfType<DisconnectOptionsFunctionArgument>().SingleOrDefault();
        // A missing options argument throws before any disconnect attempt, so in that case no
        // channel id is released.
        if (disconnectOptionsArg == null)
        {
            throw new InvalidOperationException("DisconnectOptionsFunctionArgument must be set.");
        }

        var options = disconnectOptionsArg.Value;

        try
        {
            await parameter.SessionState.DisconnectAsync(
                            context.Port,
                            options).ConfigureAwait(false);
        }
        finally
        {
            // This runs in finally, unlike the catch in the connect handler, so the channel is
            // released on both paths and any exception still propagates. "DisconnectAsync" is also
            // allowed while FaultedConnectionState is active.
            parameter.ChannelSelector.ReleaseChannelId(context.Port);
        }

        return null;
    }

    public string FunctionName => "DisconnectAsync";
}
