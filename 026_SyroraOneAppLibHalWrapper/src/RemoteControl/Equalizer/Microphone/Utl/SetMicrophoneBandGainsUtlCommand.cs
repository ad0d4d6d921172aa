/*
 * Writes one set of microphone band gains to the activated equalizer UTL service of each hearing
 * instrument in the session, sending the same array to each instrument in parallel. Only
 * EqualiserServiceV1V1 services get an operation, and other service types are skipped.
 */
using Syrora.MpHal.MfDServiceManager;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using System.Reactive;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Equalizer.Microphone.Utl;

public sealed class SetMicrophoneBandGainsUtlCommand(IMfDServiceManager serviceManager)
    : ISetMicrophoneBandGainsCommand
{
    private IMfDServiceManager _serviceManager = serviceManager;

    public CommandPriority Priority => CommandPriority.Standard;

    public async Task<Unit> ExecuteAsync(
        ISessionState currentSessionState,
        int[] parameter,
        CancellationToken token)
    {
        // The lambda captures parameter, so each instrument receives identical gains, and the
        // fan-out is awaited before Unit is returned.
        await currentSessionState.ExecuteParallelOnActivatedUtlAsync(
                "equalizer",
                (
                    sessionId,
                    hi,
                    utlService) =>
                    DispatchData(sessionId, hi, parameter, utlService));

        return Unit.Default;
    }

    private Task DispatchData(
        string sessionId,
        IHearingInstrument hi,
        int[] bandGains,
        UtlService service)
    {
        switch (service)
        {
            case EqualiserServiceV1V1 decoder:
                return SetMicrophoneBandGainsAsync(sessionId, hi, bandGains, decoder);
            default:
                return Task.CompletedTask;
        }
    }

    private Task SetMicrophoneBandGainsAsync(
        string sessionId,
        IHearingInstrument hi,
        int[] bandGains,
        EqualiserServiceV1V1 service)
    {
        var operation = _serviceManager.GetOperationDeclaration(service.SetMicrophoneBandGains, sessionId, hi.Port);
        // The gains array is passed as the operation input under the service's Level key, the same
        // key the get command reads its output from.
        var members = new Dictionary<string, object>
        {
            { service.Level, bandGains },
        };

        var operationBuilder = _serviceManager.CreateServiceOperationPackageBuilder(sessionId, hi.Port);
        operationBuilder.AddOperation(operation, members, out var _);

        // The built package's task is returned without being awaited here and is handed back to
        // the parallel runner.
        return _serviceManager.ExecuteAsync(sessionId, hi.Port, operationBuilder.Build());
    }
}
