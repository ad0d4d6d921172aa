/*
 * Refit client contract for the firmware update service: one call asks whether an update package
 * is available, one registers firmware update consent, and three post update started, ended and
 * failed telemetry, all three sharing the UpdateTelemetryRequest type.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Module.WFU.Core.Networking.Request;
using Syrora.OneApp.Module.WFU.Core.Telemetry.Model;
using Refit;
namespace Syrora.OneApp.Module.WFU.Core.Networking.Api;

public interface IFirmwareUpdateApi
{
    [Post("/api/v2/UpdatePackages/GetAvailableUpdatePackage")]
    Task<AvailableUpdatePackageResponseDto> GetAvailableUpdatePackageAsync(AvailableUpdatePackageRequest request);

    [Post("/api/v2/UpdatePackages/RegisterFirmwareUpdateConsent")]
    Task RegisterConsentForFirmwareUpdate(WfuConsentRequest request);

    [Post("/api/v2/UpdatePackages/RegisterUpdateStarted")]
    Task RegisterUpdateStarted(UpdateTelemetryRequest request);

    [Post("/api/v2/UpdatePackages/RegisterUpdateEnded")]
    Task RegisterUpdateEnded(UpdateTelemetryRequest request);

    [Post("/api/v2/UpdatePackages/RegisterUpdateFailed")]
    Task RegisterUpdateFailed(UpdateTelemetryRequest request);
}
