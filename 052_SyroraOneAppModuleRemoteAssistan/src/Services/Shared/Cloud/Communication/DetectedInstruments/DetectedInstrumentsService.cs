/*
 * Sends the local hearing instrument detection result to the cloud on the HearingInstrumentsInfo
 * BL channel. The shared cloud communication base class handles transport, callbacks and logging.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents.DetectedInstruments;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.HearingInstruments;
using Galmeria.RemoteAssistance.CloudTransportInterface;
using Channels = Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration.Channels;
using PayloadTypes = Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration.PayloadTypes;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication.DetectedInstruments;

internal class
    DetectedInstrumentsService : CloudCommunicationServiceBase<DetectedInstrumentsEventData>,
        IDetectedInstrumentsService
{
    /// <summary>
    /// Only chooses the channel; the transport, callbacks and logger go to the base class.
    /// </summary>
    public DetectedInstrumentsService(IRemoteAssistanceCloudTransport cloudTransport,
        IRemoteAssistanceCloudTransportCallbacks<DetectedInstrumentsEventData> callbacks,
        IAppLogger<DetectedInstrumentsService> logger)
        : base(cloudTransport, callbacks, logger, Channels.BlChannel.HearingInstrumentsInfo)
    {
    }

    public async Task SendLocalDetectionResultAsync(LocalDetectionResult detectionResult)
    {
        Logger.LogOperationStarted($"Sending local detection result {detectionResult}",
            nameof(SendLocalDetectionResultAsync));
        // The payload is the result's ToString() text, sent with the
        // SendHearingInstrumentsDetectionResult payload type. CancellationToken.None means the
        // send cannot be cancelled from here. If SendBlMessage throws, the exception reaches the
        // caller and the success log is skipped.
        await SendBlMessage(new RemoteMessage(PayloadTypes.SendHearingInstrumentsDetectionResult,
            detectionResult.ToString()), CancellationToken.None);
        Logger.LogOperationSucceeded("Local detection result has been successfully sent",
            nameof(SendLocalDetectionResultAsync));
    }
}
