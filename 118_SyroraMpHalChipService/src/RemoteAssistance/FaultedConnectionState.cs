namespace Syrora.MpHal.ChipService.RemoteAssistance;

using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Authority when in FaultedState
/// </summary>
internal class FaultedConnectionState : IConnectionState
{
    private readonly ICloudConnectionStateMachine cloudConnection;

    private readonly IRemoteAssistanceTransport transport;

    /// <summary>
    /// Only these calls may leave the faulted state; any other call is cancelled.
    /// </summary>
    private readonly string[] validCommands =
        {
            "RetrieveMediumParameterAsync",
            "CloseAsync",
            "DisconnectAsync"
        };

    /// <summary>
    /// Initializes a new instance of the <see cref="FaultedConnectionState"/> class.
    /// </summary>
    /// <param name="cloudConnection">The cloud connection.</param>
    /// <param name="transport">The transport.</param>
    public FaultedConnectionState(ICloudConnectionStateMachine cloudConnection, IRemoteAssistanceTransport transport)
    {
        this.cloudConnection = cloudConnection;
        this.transport = transport;
    }

    /// <inheritdoc />
    public async Task InitializeAsync()
    {
        // Channels are closed before they are cleared. Clearing is given 3 seconds and a timeout
        // is ignored, so entering this state never fails on a slow clear.
        await transport.CloseChannelsAsync().ConfigureAwait(false);
        try
        {
            using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(3));
            await transport.ClearChannelsAsync(cts.Token, raiseEventOnError: false).ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
            // ignoring exception if the task is cancelled
        }
    }

    /// <inheritdoc />
    public async Task<CloudResponse> SendAsync(HalFunctionPackage package, string channelId)
    {
        // Disconnect is valid because we must complete a disconnect locally
        if (!validCommands.Contains(package.Name))
        {
            // A rejected call surfaces as a cancellation, not a communication error.
            throw new OperationCanceledException();
        }

        // An allowed call first moves the machine to the uninitialized state. The call is then
        // resent through whatever state is current, so recovery happens before the call runs.
        await cloudConnection.SetStateAsync(() => new UninitializedConnectionState(this.cloudConnection, this.transport), this).ConfigureAwait(false);

        // Reinvokes SendAsync. State has changed -> new behaviour
        return await cloudConnection.CurrentState.SendAsync(package, channelId).ConfigureAwait(false);
    }

    /// <inheritdoc />
    public Task CloseConnectionAsync(int clearChannelsTimeout)
    {
        // Nothing is left to close here, because the channels were already closed on entry.
        return Task.CompletedTask;
    }
}
