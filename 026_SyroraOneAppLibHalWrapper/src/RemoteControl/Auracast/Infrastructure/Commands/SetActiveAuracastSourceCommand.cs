/*
 * Writes the given Auracast source as the active source on each activated hearing instrument.
 * ExecuteAsync passes a closure to the session's parallel helper for the "Auracast" service, and
 * the closure carries the source into DispatchData. For an AuracastServiceV1V0,
 * SetActiveSourceAsync LTV-encodes the source and sends it under the RequestedSource key in a
 * SetActiveSource operation.
 */
using System.Reactive;
using Syrora.MpHal.MfDServiceManager;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Auracast;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast.Ltv;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast.Infrastructure.Commands;

public sealed class SetActiveAuracastSourceCommand(IMfDServiceManager serviceManager,
    ILtvEncoding ltvEncoding,
    IAppLogger<SetActiveAuracastSourceCommand> logger) : ISetActiveAuracastSourceCommand
{
    private readonly IMfDServiceManager _mfdServiceManager = serviceManager;
    private readonly ILtvEncoding _ltvEncoding = ltvEncoding;
    private readonly IAppLogger<SetActiveAuracastSourceCommand> _ltvLogger = logger;

    public CommandPriority Priority => CommandPriority.Standard;

    public async Task<Unit> ExecuteAsync(ISessionState currentSessionState, AuracastSource parameter, CancellationToken token)
    {
        // The same parameter is captured in the lambda, so every activated instrument receives the
        // same source.
        await currentSessionState.ExecuteParallelOnActivatedUtlAsync("Auracast",
            (sessionId, hi, utlService) => DispatchData(sessionId, hi, parameter, utlService));

        // Unit is returned only after the helper's awaited task completes.
        return Unit.Default;
    }

    /// <summary>
    /// Services other than AuracastServiceV1V0 get a completed task, and nothing is sent to them.
    /// </summary>
    private Task DispatchData(string sessionId, IHearingInstrument hi, AuracastSource parameter, UtlService service) =>
      service is not AuracastServiceV1V0 auracastServiceV1V0 ? Task.CompletedTask :
        SetActiveSourceAsync(sessionId, hi, parameter, auracastServiceV1V0);

    private Task SetActiveSourceAsync(string sessionId, IHearingInstrument hi, AuracastSource stream,
        AuracastServiceV1V0 service)
    {
        _ltvLogger.Debug("Sending ltvBlob to Auracast service");
        // Encoding happens inside the per-instrument call, so the source is encoded once for each
        // instrument.
        byte[] ltvBlob = _ltvEncoding.Encode(stream);
        var operationDeclaration = _mfdServiceManager.GetOperationDeclaration(service.SetActiveSource, sessionId, hi.Port);

        var parameters = new Dictionary<string, object>()
        {
            { service.RequestedSource, ltvBlob }
        };

        var packageBuilder = _mfdServiceManager.CreateServiceOperationPackageBuilder(sessionId, hi.Port);
        packageBuilder.AddOperation(operationDeclaration, parameters, out var requestedSourceOperation);

        // The execute task is returned without a try/catch, so any failure reaches the caller
        // without being logged here.
        return _mfdServiceManager.ExecuteAsync(sessionId, hi.Port, packageBuilder.Build());
    }
}
