/*
 * Builds the request objects the firmware update API posts: availability and consent requests come
 * from an instrument's identification and firmware data, and telemetry requests combine update
 * data with a token, a status and service version, or error details.
 */
using System;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdateInfo;
using Syrora.OneApp.Module.WFU.Core.Telemetry.Model;
using Syrora.OneApp.Module.WFU.Core.UpdateAvailability.AvailableData;
namespace Syrora.OneApp.Module.WFU.Core.Networking.Request;

public interface INetworkRequestBuilder
{
    AvailableUpdatePackageRequest CreateUpdateRequest(
        Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.IIdentificationData data,
        Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.IFirmwareData firmwareData);

    WfuConsentRequest CreateWfuConsentRequest(
        Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.IIdentificationData data,
        Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.IFirmwareData firmwareData);

    /// <summary>
    /// Takes the update token directly, while the started and failed variants take status or error
    /// info instead.
    /// </summary>
    UpdateTelemetryRequest CreateTelemetryRequest(Guid updateToken, HiUpdateData updateData);

    UpdateTelemetryRequest CreateUpdateStartedRequest(UpdateStatusInfo updateStatusInfo, HiUpdateData updateData,
        string dfuServiceVersion);

    UpdateTelemetryRequest CreateUpdateFailedRequest(UpdateErrorInfo updateErrorInfo, HiUpdateData updateData);
}
