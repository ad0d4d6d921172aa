/*
 * Contract for fetching the in-app notifications capability, where a null result means no data was
 * obtained.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;

namespace Syrora.OneApp.Module.InAppNotifications.Core.Ccs;

public interface IInAppNotificationsCapabilityProvider
{
    Task<InAppNotificationsCapabilityDto?> DownloadInAppNotificationsCapabilityAsync();
}
