/*
 * Cloud communication service for selected hearing instruments: it passes the transport, the
 * selected-instrument callbacks and the logger to the shared base, bound to the
 * detected-instruments channel, and adds no behaviour of its own.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents.SelectedHearingInstruments;
using Galmeria.RemoteAssistance.CloudTransportInterface;
using Channels = Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration.Channels;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication.SelectedHearingInstruments;

internal class SelectedHearingInstrumentsService : CloudCommunicationServiceBase
{
    public SelectedHearingInstrumentsService
        (IRemoteAssistanceCloudTransport cloudTransport,
            IRemoteAssistanceCloudTransportCallbacks<SelectedHearingInstrumentsEventData> callbacks,
            IAppLogger<SelectedHearingInstrumentsService> logger) : base(cloudTransport, callbacks, logger,
        Channels.BlChannel.DetectedInstruments)
    {
    }
}
