/*
 * Opens control channels and sends control messages, and opens, closes and clears data channels.
 * It sends a function package on a channel id and returns a package. Incoming control messages,
 * packages and communication errors arrive through three events.
 */
using Syrora.MpHal.ChipService.RemoteAssistance;
using Syrora.MpHal.HardwareAbstractionInterfaces;

namespace Syrora.MpHal.ChipService;

public interface IRemoteAssistanceTransport : IRemoteAssistanceCloudProxyCallback
{
    Task OpenControlChannelsAsync();
    Task SendControlAsync();
    
    Task OpenChannelsAsync();
    Task CloseChannelsAsync();
    Task ClearChannelsAsync(CancellationToken cancellationToken, bool raiseEventOnError);
    
    Task<HalFunctionPackage> SendAsync(HalFunctionPackage functionPackage, string channelId, string? warningMessage = null);
    
    event ReceiveControlAsyncEventHandler ReceiveControlAsync;
    event ReceivePackageAsyncEventHandler ReceivePackageAsync;
    event EventHandler<CommunicationErrorEventArgs> CommunicationError;
}
