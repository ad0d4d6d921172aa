/*
 * Writes streaming band gains over the UTL "equalizer" service to each activated instrument in
 * parallel. For every instrument with an EqualiserServiceV1V0, it builds a service-operation
 * package that holds one set operation and runs it. Instruments with any other service version are
 * skipped without error.
 */
using System.Collections.Generic;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.MfDServiceManager;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Equalizer.Streaming.Utl;

public sealed class SetStreamingBandGainsUtlCommand : ISetStreamingBandGainsCommand
{
    private readonly IMfDServiceManager serviceManager;

    public SetStreamingBandGainsUtlCommand(IMfDServiceManager serviceManager)
    {
        this.serviceManager = serviceManager;
    }

    public CommandPriority Priority => CommandPriority.Standard;

    public async Task<Unit> ExecuteAsync(ISessionState currentSessionState, int[] parameter, CancellationToken token)
    {
        // The same gains array goes to every instrument, and the result only signals that all
        // dispatches have finished.
        await currentSessionState.ExecuteParallelOnActivatedUtlAsync("equalizer",
            (sessionId, hi, utlService) => DispatchData(sessionId, hi, parameter, utlService));
        return Unit.Default;
    }

    /// <summary>
    /// Returns a completed task for other service versions, so the parallel run still finishes for
    /// the remaining instruments.
    /// </summary>
    private Task DispatchData(string sessionId, IHearingInstrument hi, int[] bandGains, UtlService service)
    {
        if (service is EqualiserServiceV1V0 equaliserService)
        {
            return SetStreamingBandGainsAsync(sessionId, hi, bandGains, equaliserService);
        }

        return Task.CompletedTask;
    }

    private Task SetStreamingBandGainsAsync(string sessionId, IHearingInstrument hi, int[] bandGains, EqualiserServiceV1V0 service)
    {
        var operationDeclaration = serviceManager.GetOperationDeclaration(service.SetStreamingBandGains, sessionId, hi.Port);
        // The whole array is the single input, keyed by service.Level, the same key the get
        // command reads its output from.
        var operationParam = new Dictionary<string, object>
        {
            { service.Level, bandGains },
        };

        var builder = serviceManager.CreateServiceOperationPackageBuilder(sessionId, hi.Port);
        // The output handle is discarded because a set returns nothing the caller uses.
        builder.AddOperation(operationDeclaration, operationParam, out _);

        return serviceManager.ExecuteAsync(sessionId, hi.Port, builder.Build());
    }
}
