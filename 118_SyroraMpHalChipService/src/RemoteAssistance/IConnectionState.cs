/*
 * One connection state, which can be initialized, send a package on a channel for a CloudResponse,
 * or close the connection.
 */
using System.Threading.Tasks;

namespace Syrora.MpHal.ChipService.RemoteAssistance
{
    internal interface IConnectionState
    {
        Task InitializeAsync();
        Task<CloudResponse> SendAsync(HalFunctionPackage package, string channelId);
        Task CloseConnectionAsync(int clearChannelsTimeout);
    }
}
