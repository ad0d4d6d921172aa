/*
 * Reads the tinnitus modulation from each activated instrument that exposes the UTL tinnitus
 * service and returns it as a left/right pair. ExecuteAsync fans out over the activated
 * instruments, and DispatchData keeps only the supported service version. GetModulationAsync runs
 * one get operation per instrument. FromUtlModulationCommandOutput turns that operation's output
 * dictionary into a TinnitusModulation, or null.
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
using Syrora.OneApp.Lib.InternalFramework;
using System.Linq;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Tinnitus.Utl;

public sealed class GetTinnitusModulationUtlCommand : IGetTinnitusModulationCommand
{
    private readonly IMfDServiceManager _serviceManager;
        
    public GetTinnitusModulationUtlCommand(IMfDServiceManager serviceManager)
    {
        _serviceManager = serviceManager;
    }
    public CommandPriority Priority => CommandPriority.Standard;
    
    public bool CanBeBundled => true;
        
    public async Task<HiData<TinnitusModulation>> ExecuteAsync(
        ISessionState currentSessionState,
        Unit parameter,
        CancellationToken token)
    {
        (Side, TinnitusModulation?)[] modulationList = await currentSessionState.ExecuteParallelOnActivatedUtlAsync("tinnitus", DispatchData);
        // If no tuple exists for a side, SingleOrDefault yields the default tuple, whose Item2 is
        // null. It throws if two tuples report the same side.
        TinnitusModulation? leftModulation = modulationList.SingleOrDefault(tuple => tuple.Item1 == Side.Left).Item2;
        TinnitusModulation? rightModulation = modulationList.SingleOrDefault(tuple => tuple.Item1 == Side.Right).Item2;
        return new HiData<TinnitusModulation>(leftModulation, rightModulation);
    }

    private async Task<(Side, TinnitusModulation?)> DispatchData(string sessionId, IHearingInstrument hi, UtlService service)
    {
        if (service is TinnitusServiceV1V1 tinnitusService)
        {
            return await GetModulationAsync(sessionId, hi, tinnitusService);
        }

        // Other service types still return a tuple for their side, but with a null modulation.
        return (hi.Side, null);
    }
    
    private async Task<(Side, TinnitusModulation?)> GetModulationAsync(string sessionId, IHearingInstrument hi, TinnitusServiceV1V1 service)
    {
        IMfDServiceOperationPackageBuilder serviceOperationPackageBuilder = _serviceManager.CreateServiceOperationPackageBuilder(sessionId, hi.Port);
        var operationDeclaration = _serviceManager.GetOperationDeclaration(service.GetModulation, sessionId, hi.Port);
        // The operation takes no input. outputData is only filled once the package has been
        // executed, so it is read after ExecuteAsync.
        serviceOperationPackageBuilder.AddOperation(operationDeclaration, new Dictionary<string, object>(), out IMfDServiceOperation outputData);
        await _serviceManager.ExecuteAsync(sessionId, hi.Port, serviceOperationPackageBuilder.Build());
        TinnitusModulation? modulation = FromUtlModulationCommandOutput(outputData.Output, service);
        return (hi.Side, modulation);
    }
    
    private TinnitusModulation? FromUtlModulationCommandOutput(IDictionary<string, object> commandOutput, TinnitusServiceV1V1 service)
    {
        // Both keys must be present with the right types: the modulation as a string that
        // Enum.TryParse accepts (a member name matched case-sensitively, or a number) and
        // IsChangeable as a bool. If either check fails, null is returned.
        if (commandOutput.TryGetValue(service.ModulationKey, out var modType) &&
            modType is string strType &&
            System.Enum.TryParse(strType, out TinnitusModulationType modulationType) &&
            commandOutput.TryGetValue(service.IsChangeableKey, out var isChangeable) &&
            isChangeable is bool modIsChangeable)
        {
            // Example: "MaskWithReducedEffect" with IsChangeable true yields
            // TinnitusModulation(false, MaskWithReducedEffect).
            if (modulationType == TinnitusModulationType.MaskWithReducedEffect)
            {
                // This value is sometimes reported as Changeable by the HI even when this is not the case
                modIsChangeable = false;
            }
            return new TinnitusModulation(modIsChangeable, modulationType);
        }

        return null;
    }
}
