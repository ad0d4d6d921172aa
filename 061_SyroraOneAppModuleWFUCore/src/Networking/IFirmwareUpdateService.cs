/*
 * Network contract for firmware updates. It queries for an available package, downloads a package
 * by URL, and reports update start, end, failure and consent. Queries and downloads may return
 * null, and the reporting calls return a bool.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Module.WFU.Core.Networking.Request;
using Syrora.OneApp.Module.WFU.Core.Telemetry.Model;
using Syrora.OneApp.Module.WFU.Core.UpdateAvailability.AvailableData;

namespace Syrora.OneApp.Module.WFU.Core.Networking
{
    public interface IFirmwareUpdateService
    {
        Task<UpdateAvailableNetworkData?> GetAvailableUpdatePackageAsync(AvailableUpdatePackageRequest request);
        Task<DownloadedPackage?> DownloadUpdatePackageAsync(string packageUrl);
        Task<bool> RegisterUpdateStarted(UpdateTelemetryRequest request);
        Task<bool> RegisterUpdateEnded(UpdateTelemetryRequest request);
        Task<bool> RegisterUpdateFailed(UpdateTelemetryRequest request);
        Task<bool> RegisterWfuConsent(WfuConsentRequest request);
    }
}
