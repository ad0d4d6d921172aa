/*
 * Each remote assistance channel is addressed by a remote assistance id plus a channel id. A
 * channel is opened with a callback that receives incoming requests, is used to send requests and
 * await their responses, and is then closed or cleared.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;

namespace Syrora.MpHal.HardwareAbstractionInterfaces
{
    public interface IRemoteAssistanceCloudProxy
    {
        Task OpenChannelAsync(string remoteAssistanceId, string channelId, IRemoteAssistanceCloudProxyCallback callback);

        /// <summary>
        /// This overload adds a fault timeout to the open.
        /// </summary>
        Task OpenChannelAsync(string remoteAssistanceId, string channelId, IRemoteAssistanceCloudProxyCallback callback, TimeSpan faultTimeout);
        
        Task<MessageResponse> SendMessageAsync(string remoteAssistanceId, string channelId, MessageRequest message);

        Task CloseChannelAsync(string remoteAssistanceId, string channelId);
        /// <summary>
        /// Of all the channel operations, only clearing accepts a CancellationToken.
        /// </summary>
        Task ClearChannelAsync(string remoteAssistanceId, string channelId, CancellationToken cancellationToken);
    }
}
