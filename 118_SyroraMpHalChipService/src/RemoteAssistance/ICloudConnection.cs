/*
 * Declares sending a function package on a named channel to get a CloudResponse, and closing the
 * connection with a channel-clearing timeout.
 */
using System.Threading.Tasks;

namespace Syrora.MpHal.ChipService.RemoteAssistance
{
    public interface ICloudConnection
    {
        Task<CloudResponse> SendAsync(HalFunctionPackage package, string channelId);
        Task CloseConnectionAsync(int clearChannelsTimeout);
    }
}
