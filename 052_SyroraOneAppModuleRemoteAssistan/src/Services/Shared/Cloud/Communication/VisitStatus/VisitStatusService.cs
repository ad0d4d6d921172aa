/*
 * Sends visit status updates on the VisitStatus channel. SendEndVisitAsync sends a ManageVisit
 * message with the payload EndedByEndUser.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration.Channels;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents.VisitStatus;
using FS = Galmeria.RemoteAssistance.CloudTransportInterface;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication.VisitStatus;

internal class VisitStatusService : CloudCommunicationServiceBase, IVisitStatusService
{
    public VisitStatusService(FS.IRemoteAssistanceCloudTransport cloudTransport, IRemoteAssistanceCloudTransportCallbacks<VisitStatusEventData> callbacks, IAppLogger<VisitStatusService> logger)
        : base(cloudTransport, callbacks, logger, BlChannel.VisitStatus)
    {
    }

    /// <inheritdoc/>
    public async Task SendEndVisitAsync(CancellationToken cancellationToken)
    {
        try
        {
            Logger.LogOperationStarted();
            // If the channel is not open or the token is cancelled, the OperationCanceledException
            // is logged and caught. The task then completes normally without the message being
            // sent, and LogOperationEnded is skipped.
            await SendBlMessage(new FS.RemoteMessage(PayloadTypes.ManageVisit, "EndedByEndUser"), cancellationToken);
            Logger.LogOperationEnded();
        }
        catch (OperationCanceledException e)
        {
            Logger.LogOperationFailed("Failed to send end visit to cloud", e);
        }
    }
}
