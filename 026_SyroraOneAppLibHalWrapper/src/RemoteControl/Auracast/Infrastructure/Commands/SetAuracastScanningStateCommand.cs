/*
 * Starts or stops Auracast scanning on the hearing instrument of one side. ExecuteAsync acts only
 * when that side's status is ActivatedStatus. It then takes the side's instrument and its
 * "Auracast" service and passes them to DispatchData. For an AuracastServiceV1V0,
 * SetScanningStateAsync sends a SetScanningState operation with the requested state, converted to
 * an int, under the RequestedState key.
 */
using System.Reactive;
using Syrora.MpHal.MfDServiceManager;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast.Infrastructure.Commands;

/// <summary>
/// Holds the state to request and the one side whose instrument receives it.
/// </summary>
public sealed record SetAuracastScanningStateCommandParameters(RequestedScanningState RequestedScanningState, Side Side);

public sealed class SetAuracastScanningStateCommand(IMfDServiceManager serviceManager) : ISetAuracastScanningStateCommand
{
    private readonly IMfDServiceManager _mfdServiceManager = serviceManager;

    public CommandPriority Priority => CommandPriority.Standard;

    public async Task<Unit> ExecuteAsync(ISessionState currentSessionState, SetAuracastScanningStateCommandParameters param, CancellationToken token)
    {
        // A side that is not activated is skipped, and Unit is still returned without contacting
        // any device.
        if (currentSessionState.GetStatusForSide(param.Side) is ActivatedStatus activatedStatus)
        {
            var hi = currentSessionState.GetHiBySide(param.Side);
            var service = activatedStatus.GetService("Auracast");
            // This awaits a single instrument, unlike the parallel helper used by the other
            // Auracast set command.
            await DispatchData(currentSessionState.SessionId, hi, param.RequestedScanningState, service);
        }
        return Unit.Default;
    }

    /// <summary>
    /// Services other than AuracastServiceV1V0 complete at once, and no operation is sent to them.
    /// </summary>
    private Task DispatchData(string sessionId, IHearingInstrument hi, RequestedScanningState param, UtlService service) =>
        service is not AuracastServiceV1V0 auracastServiceV1V0 ? Task.CompletedTask :
        SetScanningStateAsync(sessionId, hi, param, auracastServiceV1V0);

    private Task SetScanningStateAsync(string sessionId, IHearingInstrument hi,
        RequestedScanningState requestedScanningState, AuracastServiceV1V0 service)
    {
        var operationDeclaration = _mfdServiceManager.GetOperationDeclaration(service.SetScanningState, sessionId, hi.Port);

        // The enum is sent as its underlying integer value, so the enum's numeric values must
        // match what the service expects.
        var parameters = new Dictionary<string, object>()
        {
            { service.RequestedState, (int)requestedScanningState }
        };

        var packageBuilder = _mfdServiceManager.CreateServiceOperationPackageBuilder(sessionId, hi.Port);
        packageBuilder.AddOperation(operationDeclaration, parameters, out var requestedSourceOperation);

        // The execute task is returned directly, so any failure propagates to ExecuteAsync without
        // being logged.
        return _mfdServiceManager.ExecuteAsync(sessionId, hi.Port, packageBuilder.Build());
    }
}
