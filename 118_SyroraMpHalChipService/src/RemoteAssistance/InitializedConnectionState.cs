namespace Syrora.MpHal.ChipService.RemoteAssistance;

using System;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// State is constructed when connection to cloud communications is established
/// </summary>
internal class InitializedConnectionState : IConnectionState
{
    private readonly ICloudConnectionStateMachine cloudConnection;

    private readonly IRemoteAssistanceTransport transport;

    /// <summary>
    /// Initializes a new instance of the <see cref="InitializedConnectionState"/> class.
    /// </summary>
    /// <param name="cloudConnection">The Cloud connection.</param>
    /// <param name="transport">The transport.</param>
    public InitializedConnectionState(ICloudConnectionStateMachine cloudConnection, IRemoteAssistanceTransport transport)
    {
        this.cloudConnection = cloudConnection;
        this.transport = transport;
    }

    /// <inheritdoc />
    public async Task InitializeAsync()
    {
        // The whole sequence below, including clear, open and the control send, shares one
        // 15-second budget.
        var numSecondsToWait = TimeSpan.FromSeconds(15);
        try
        {
            using var cts = new CancellationTokenSource(numSecondsToWait);

            // No matter what, we want to empty out all incoming channels before re-opening everything.
            await transport.ClearChannelsAsync(cts.Token, raiseEventOnError: true).ConfigureAwait(false);

            // Control channels are opened before data channels, and the control message is sent
            // last.
            await transport.OpenControlChannelsAsync().ConfigureAwait(false);

            await transport.OpenChannelsAsync().ConfigureAwait(false);

            await transport.SendControlAsync().ConfigureAwait(false);
        }
        catch (TaskCanceledException e)
        {
            // A timeout is rethrown with its limit in milliseconds, for example 15000. Only the
            // TaskCanceledException subtype is caught here.
            throw new TaskCanceledException(
                $"{nameof(InitializedConnectionState)}->{nameof(InitializeAsync)} timed out. took longer than: {numSecondsToWait.TotalMilliseconds} millisec.", e);
        }
    }

    /// <inheritdoc />
    public async Task<CloudResponse> SendAsync(HalFunctionPackage package, string channelId)
    {
        try
        {
            var result = await transport.SendAsync(package, channelId, null).ConfigureAwait(false);
            return new CloudResponse(result, CloudResponseStatus.Success);
        }
        catch (OperationCanceledException oce) when (!oce.Data.Contains("OperationCanceledRemotely"))
        {
            // I.e. the client has probably been restarted and this channel has expired.
            await this.cloudConnection.SetStateAsync(() => new FaultedConnectionState(this.cloudConnection, this.transport), this).ConfigureAwait(false);
            throw;
        }
    }

    /// <inheritdoc />
    public async Task CloseConnectionAsync(int clearChannelsTimeout)
    {
        // The channels are closed first, then cleared within the given timeout; a timeout is
        // ignored.
        await transport.CloseChannelsAsync().ConfigureAwait(false);

        try
        {
            // The timeout value is in milliseconds.
            using var cts = new CancellationTokenSource(clearChannelsTimeout);

            await transport.ClearChannelsAsync(cts.Token, raiseEventOnError: false).ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
            // ignoring exception if the task is cancelled
        }
    }
}
