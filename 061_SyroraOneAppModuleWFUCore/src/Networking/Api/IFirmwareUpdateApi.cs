using System.Threading.Tasks;
using Syrora.OneApp.Module.WFU.Core.Networking.Request;
using Syrora.OneApp.Module.WFU.Core.Telemetry.Model;
using Refit;

namespace Syrora.OneApp.Module.WFU.Core.Networking.Api;

/// <summary>
/// Interface for firmware update API.
/// </summary>
public interface IFirmwareUpdateApi
{
    /// <summary>
    /// Gets available update package.
    /// </summary>
    /// <param name="request">Request with update package data.</param>
    /// <returns>Task with available update package response.</returns>
    [Post("/v2/wfu/get-available-packages")]
    Task<AvailableUpdatePackageResponseDto?> GetAvailableUpdatePackageAsync(AvailableUpdatePackageRequest request);

    /// <summary>
    /// Registers consent for firmware update.
    /// </summary>
    /// <param name="request">Request with consent data.</param>
    /// <returns>Task.</returns>
    [Post("/v2/wfu/update-consent")]
    Task RegisterConsentForFirmwareUpdate(WfuConsentRequest request);

    /// <summary>
    /// Registers update started.
    /// </summary>
    /// <param name="request">Request with update data.</param>
    /// <returns>Task.</returns>
    [Post("/v2/wfu/update-started")]
    Task RegisterUpdateStarted(UpdateTelemetryRequest request);

    /// <summary>
    /// Registers update ended.
    /// </summary>
    /// <param name="request">Request with update data.</param>
    /// <returns>Task.</returns>
    [Post("/v2/wfu/update-ended")]
    Task RegisterUpdateEnded(UpdateTelemetryRequest request);

    /// <summary>
    /// Registers update failed.
    /// </summary>
    /// <param name="request">Request with update data.</param>
    /// <returns>Task.</returns>
    [Post("/v2/wfu/update-failed")]
    Task RegisterUpdateFailed(UpdateTelemetryRequest request);
}
