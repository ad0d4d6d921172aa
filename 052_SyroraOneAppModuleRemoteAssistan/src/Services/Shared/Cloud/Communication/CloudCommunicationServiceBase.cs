/*
 * Manages one named cloud transport channel per service instance. StartCommunication opens the
 * channel for a remote session and StopCommunication closes it, and a single-slot semaphore makes
 * the two run one at a time. The channel state is an immutable ChannelState snapshot that is
 * replaced only after a transport call succeeds, so a failed open or close keeps the previous
 * state. Derived services send messages through SendBlMessage, which uses the session recorded
 * when the channel opened. Incoming messages go to the callbacks object that the transport
 * receives on open.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteAssistance.Contracts.RemoteVisit;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration.Channels;
using FS = Galmeria.RemoteAssistance.CloudTransportInterface;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication;

internal abstract class CloudCommunicationServiceBase : ICloudCommunicationService
{
    /// <summary>
    /// Immutable snapshot of the channel: the session that last opened it, if any, and whether it
    /// is open now. The three factories cover the only combinations used: never opened, closed
    /// after a session, and open for a session.
    /// </summary>
    private class ChannelState
    {
        private ChannelState(RemoteSessionId? openingSession, bool isChannelOpen)
        {
            this.OpeningSession = openingSession;
            this.IsChannelOpen = isChannelOpen;
        }

        public RemoteSessionId? OpeningSession { get; }

        public bool IsChannelOpen { get; }

        public static ChannelState NotOpened()
        {
            return new ChannelState(null, false);
        }

        public static ChannelState Closed(RemoteSessionId remoteSessionId)
        {
            return new ChannelState(remoteSessionId, false);
        }

        public static ChannelState Opened(RemoteSessionId remoteSessionId)
        {
            return new ChannelState(remoteSessionId, true);
        }
    }

    protected readonly IAppLogger Logger;
    private readonly FS.IRemoteAssistanceCloudTransport _cloudTransport;
    private readonly FS.IRemoteAssistanceCloudTransportCallbacks _callbacks;
    private readonly string _channelName;
    /// <summary>
    /// Initial and maximum count are both 1, so only one open or close runs at a time and later
    /// callers wait asynchronously.
    /// </summary>
    private readonly SemaphoreSlim _synchronizationSemaphore = new SemaphoreSlim(1, 1);

    /// <summary>
    /// Starts as not opened, so a stop before any start only logs and makes no transport call.
    /// </summary>
    private ChannelState _channelState = ChannelState.NotOpened();

    protected CloudCommunicationServiceBase(FS.IRemoteAssistanceCloudTransport cloudTransport, FS.IRemoteAssistanceCloudTransportCallbacks callbacks, IAppLogger logger, ChannelName channelName)
    {
        this._cloudTransport = cloudTransport;
        this._callbacks = callbacks;
        this.Logger = logger;
        this._channelName = channelName;
    }

    public async Task StartCommunication(RemoteSessionId remoteSessionId)
    {
        await this._synchronizationSemaphore.WaitAsync();

        try
        {
            await TryOpenChannelAsync(remoteSessionId);
        }
        finally
        {
            // Released in finally so that a failed open does not leave later start or stop calls
            // waiting forever.
            this._synchronizationSemaphore.Release();
        }
    }

    public async Task StopCommunication()
    {
        await this._synchronizationSemaphore.WaitAsync();

        try
        {
            await TryCloseChannelAsync();
        }
        finally
        {
            this._synchronizationSemaphore.Release();
        }
    }

    private async Task TryOpenChannelAsync(RemoteSessionId remoteSessionId)
    {
        Logger.LogOperationStarted();
        // Opening again for the same session only logs success. Opening for a different session
        // throws InvalidOperationException and leaves the first session's channel open.
        var channelIsAlreadyOpened = this._channelState.IsChannelOpen;

        if (channelIsAlreadyOpened)
        {
            if (this._channelState.OpeningSession != null && this._channelState.OpeningSession.Equals(remoteSessionId) == false)
            {
                Logger.LogOperationFailed("Cannot open channel: " + _channelName + " for two different sessions.");
                throw new InvalidOperationException("Cannot open channel for two different sessions.");
            }

            Logger.LogOperationSucceeded($"Channel: {this._channelName} for session: {remoteSessionId} already opened.");
        }
        else
        {
            try
            {
                Logger.Debug($"Opening channel: {this._channelName} for session {remoteSessionId}.");
                // The state becomes Opened only after the transport call completes. If the call
                // throws, the state stays as before and the error is rethrown wrapped with the
                // channel and session names.
                await this._cloudTransport.OpenChannelAsync((string)remoteSessionId, this._channelName, this._callbacks);
                this._channelState = ChannelState.Opened(remoteSessionId);
                Logger.LogOperationSucceeded($"Channel: {this._channelName} for session: {remoteSessionId} opened.");
            }
            catch (Exception e)
            {
                Logger.LogOperationFailed(e, $"Failed to open channel: {this._channelName} for session: {remoteSessionId}");
                throw new Exception($"Failed to open channel: {this._channelName} for session: {remoteSessionId}", e);
            }
        }

        Logger.LogOperationEnded();
    }

    private async Task TryCloseChannelAsync()
    {
        Logger.LogOperationStarted();
        // When the channel is already closed, no transport call is made, and the log tells a
        // channel closed after a session apart from one never opened.
        var channelIsAlreadyClosed = !this._channelState.IsChannelOpen;

        if (channelIsAlreadyClosed)
        {
            if (this._channelState.OpeningSession != null)
            {
                Logger.LogOperationSucceeded($"Channel: {this._channelName} is was closed for session: {this._channelState.OpeningSession}.");
            }
            else
            {
                Logger.LogOperationSucceeded("Channel: " + this._channelName + " was never opened.");
            }
        }
        else if (this._channelState.OpeningSession != null)
        {
            try
            {
                Logger.Debug($"Closing channel: {this._channelName} for session: {this._channelState.OpeningSession}");
                // Closes with the session stored at open time, not one passed in. If this throws,
                // the state remains Opened, so a later stop tries the close again.
                await this._cloudTransport.CloseChannelAsync((string)this._channelState.OpeningSession, this._channelName);
                Logger.LogOperationSucceeded($"Closed channel: {this._channelName} for session: {this._channelState.OpeningSession}");
                this._channelState = ChannelState.Closed(this._channelState.OpeningSession);
            }
            catch (Exception e)
            {
                Logger.LogOperationFailed($"Failed to close channel: {this._channelName} for session: {this._channelState.OpeningSession}");
                throw new Exception($"Failed to close channel: {this._channelName} for session: {this._channelState.OpeningSession}", e);
            }
        }

        Logger.LogOperationEnded();
    }

    protected async Task SendBlMessage(FS.RemoteMessage message, CancellationToken cancellationToken, IProgress<FS.RemoteMessageState>? progress = null)
    {
        // Sending needs an open channel with a recorded session. Otherwise
        // OperationCanceledException is thrown, which the derived services catch and treat as not
        // sent.
        if (this._channelState.OpeningSession is null || (this._channelState.IsChannelOpen == false))
        {
            throw new OperationCanceledException();
        }

        Logger.LogOperationStarted("SendAsync cancellationToken start");
        await this._cloudTransport.SendBLMessageAsync((string)this._channelState.OpeningSession, this._channelName, message, cancellationToken, progress);
        Logger.LogOperationEnded("SendAsync cancellationToken end");
    }
}
