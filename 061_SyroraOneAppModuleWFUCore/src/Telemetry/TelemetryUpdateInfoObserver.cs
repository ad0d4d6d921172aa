/*
 * Turns update status and error events into reports for the firmware update service. Each event's
 * port is mapped to a side of the selected instruments. That side's data from the latest
 * UpdateContent call fills the request, and when the side has no data nothing is sent. Requests
 * are built and sent on a detached task whose failures are only logged, so OnNext never waits on
 * the network or throws from it. Until UpdateContent has been called, every event is dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdateInfo;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Module.WFU.Core.Networking.Request;
using Syrora.OneApp.Module.WFU.Core.Telemetry.Model;
using Syrora.OneApp.Module.WFU.Core.UpdateAvailability.AvailableData;

namespace Syrora.OneApp.Module.WFU.Core.Telemetry;

/// <summary>
/// Reports the update to the firmware update service while it runs: a started report (with the
/// phone, app and DFU server version) when an instrument's update starts, an ended report when it
/// completes, a failed report on each error. The update data of the instrument's side is the one
/// given with UpdateContent; events for a side without data are not reported.
/// </summary>
internal sealed class TelemetryUpdateInfoObserver : ITelemetryUpdateInfoObserver
{
    private readonly ITelemetryRequestSender _requestSender;
    private readonly INetworkRequestBuilder _requestBuilder;
    private readonly ISessionStateTracker _sessionStateTracker;
    private readonly IEnumerable<UtlService> _utlServices;
    private readonly IAppLogger<TelemetryUpdateInfoObserver> _logger;
    /// <summary>
    /// Written by UpdateContent and read on every event. It stays null until the first call.
    /// </summary>
    private HiData<HiUpdateData>? _updateContent;

    public TelemetryUpdateInfoObserver(
        ITelemetryRequestSender requestSender,
        INetworkRequestBuilder requestBuilder,
        ISessionStateTracker sessionStateTracker,
        IEnumerable<UtlService> utlServices,
        IAppLogger<TelemetryUpdateInfoObserver> logger)
    {
        _requestSender = requestSender;
        _requestBuilder = requestBuilder;
        _sessionStateTracker = sessionStateTracker;
        _utlServices = utlServices;
        _logger = logger;
    }

    public void UpdateContent(HiData<HiUpdateData> updateContent) => _updateContent = updateContent;

    public void OnNext(UpdateStatusInfo value)
    {
        var updateData = GetUpdateData(value.Port);
        if (updateData is null)
        {
            return;
        }

        // Only Started and Completed are reported. Any other status is ignored.
        switch (value.Status)
        {
            case UpdateStatus.Started:
                Send(RequestType.Started, () => _requestBuilder.CreateUpdateStartedRequest(value, updateData, GetDfuServiceVersion()));
                break;
            case UpdateStatus.Completed:
                // A malformed UpdateToken makes Guid.Parse throw inside the lambda, so SendAsync
                // logs it rather than OnNext throwing.
                Send(RequestType.Ended, () => _requestBuilder.CreateTelemetryRequest(Guid.Parse(value.UpdateToken), updateData));
                break;
        }
    }

    public void OnNext(UpdateErrorInfo value)
    {
        var updateData = GetUpdateData(value.Port);
        if (updateData is not null)
        {
            Send(RequestType.Failed, () => _requestBuilder.CreateUpdateFailedRequest(value, updateData));
        }
    }

    public void OnError(Exception error) => _logger.Error($"Update info stream failed: {error}");

    public void OnCompleted()
    {
    }

    private HiUpdateData? GetUpdateData(string port)
    {
        // A missing session state or an unmatched port yields no side, and the switch then returns
        // null.
        var side = _sessionStateTracker.CurrentState?.SelectedHearingInstruments.GetSideByPort(port);
        return side switch
        {
            Side.Left => _updateContent?.Left,
            Side.Right => _updateContent?.Right,
            _ => null
        };
    }

    /// <summary>
    /// Picks the highest version among DfuServiceV1V0 services. With none registered,
    /// DefaultIfEmpty makes Max return null, and the result is an empty string.
    /// </summary>
    private string GetDfuServiceVersion() =>
        _utlServices.OfType<DfuServiceV1V0>().Select(service => service.Version).DefaultIfEmpty().Max()?.ToString() ?? string.Empty;

    private void Send(RequestType requestType, Func<UpdateTelemetryRequest> createRequest)
    {
        // The task is discarded on purpose, so the caller never waits for the network.
        _ = SendAsync(requestType, createRequest);
    }

    private async Task SendAsync(RequestType requestType, Func<UpdateTelemetryRequest> createRequest)
    {
        try
        {
            // The request is built inside the try, so builder exceptions are logged the same way
            // as send failures.
            await _requestSender.SendRequestAsync(requestType, createRequest());
        }
        catch (Exception e)
        {
            _logger.Error($"Sending the {requestType} update report failed: {e}");
        }
    }
}
