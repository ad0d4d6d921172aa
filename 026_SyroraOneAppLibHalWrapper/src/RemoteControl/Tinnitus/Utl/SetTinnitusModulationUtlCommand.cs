/*
 * Writes a tinnitus modulation to every activated instrument that exposes the UTL tinnitus
 * service. ExecuteAsync fans out over the activated instruments, and DispatchData keeps only the
 * supported service version. SetTinnitusModulationAsync then builds and runs one set operation per
 * instrument. MaskWithReducedEffect is never sent, because the command returns at once for it.
 */
using System.Collections.Generic;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.MfDServiceManager;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Tinnitus;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Tinnitus.Utl;

public sealed class SetTinnitusModulationUtlCommand : ISetTinnitusModulationCommand
{
    private readonly IMfDServiceManager _serviceManager;
        
    public SetTinnitusModulationUtlCommand(IMfDServiceManager serviceManager)
    {
        _serviceManager = serviceManager;
    }
    
    public async Task<Unit> ExecuteAsync(
        ISessionState currentSessionState,
        TinnitusModulationType parameter,
        CancellationToken token)
    {
        // Returns before any instrument is contacted and completes normally, without an error.
        if (parameter == TinnitusModulationType.MaskWithReducedEffect)
        {
            return Unit.Default;
        }
        await currentSessionState.ExecuteParallelOnActivatedUtlAsync(
            "tinnitus",
            (session, hi, utlService) => DispatchData(session, hi, parameter, utlService));
        return Unit.Default;
    }
    
    private Task DispatchData(string sessionId, IHearingInstrument hi, TinnitusModulationType parameter, UtlService service)
    {
        if (service is TinnitusServiceV1V1 tinnitusService)
        {
            return SetTinnitusModulationAsync(sessionId, hi, parameter, tinnitusService);
        }

        // Instruments with another service type are skipped by returning an already completed
        // task.
        return Task.CompletedTask;
    }
    
    private Task SetTinnitusModulationAsync(string sessionId, IHearingInstrument hi, TinnitusModulationType parameter, TinnitusServiceV1V1 service)
    {
        IMfDServiceOperationPackageBuilder serviceOperationPackageBuilder = _serviceManager.CreateServiceOperationPackageBuilder(sessionId, hi.Port);
        var operationDeclaration = _serviceManager.GetOperationDeclaration(service.SetModulation, sessionId, hi.Port);
        // The value is written as the enum's integer, while the read command parses it back from a
        // string. The operation's output is discarded.
        serviceOperationPackageBuilder.AddOperation(operationDeclaration, new Dictionary<string, object>
                                                                          {
                                                                              { service.ModulationKey, (int)parameter }
                                                                          }, out IMfDServiceOperation _);
        return _serviceManager.ExecuteAsync(sessionId, hi.Port, serviceOperationPackageBuilder.Build());
    }

    /// <summary>
    /// Has no setter or initializer, so it always holds the default CommandPriority value.
    /// </summary>
    public CommandPriority Priority { get; }
}
