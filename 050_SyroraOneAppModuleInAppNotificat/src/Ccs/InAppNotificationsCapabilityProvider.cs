using System.Threading.Tasks;
using Syrora.OneApp.Lib.Networking.Contracts.CCS;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Result;

namespace Syrora.OneApp.Module.InAppNotifications.Core.Ccs;

/// <summary>
/// The in-app notifications section of the capability service; null when it was not retrieved.
/// </summary>
public class InAppNotificationsCapabilityProvider(ICapabilityClient<InAppNotificationsCapabilityDto> capabilityClient)
    : IInAppNotificationsCapabilityProvider
{
    public async Task<InAppNotificationsCapabilityDto?> DownloadInAppNotificationsCapabilityAsync()
    {
        var result = await capabilityClient.GetCapabilityData();
        return result is CapabilityRetrieved<InAppNotificationsCapabilityDto> retrieved ? retrieved.CapabilityDto : null;
    }
}
