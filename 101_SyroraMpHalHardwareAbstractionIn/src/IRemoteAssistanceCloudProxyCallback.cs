/*
 * Handler passed to OpenChannelAsync; it answers each MessageRequest on the named channel with a
 * MessageResponse, which may be MessageResponse.Empty.
 */
using System.Threading.Tasks;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;

namespace Syrora.MpHal.HardwareAbstractionInterfaces
{
    public interface IRemoteAssistanceCloudProxyCallback
    {
        Task<MessageResponse> ReceiveMessageAsync(string remoteAssistanceId, string channelId, MessageRequest message);
    }
}
