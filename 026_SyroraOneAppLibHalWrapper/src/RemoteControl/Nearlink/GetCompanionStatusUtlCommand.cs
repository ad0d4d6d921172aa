/*
 * Reads, for each hearing instrument, whether a nearlink partner is present, and returns it as a
 * (side, flag) pair. ExecuteAsync hands DispatchData to the session state together with the
 * "hi_state" service name. DispatchData picks the operation path and output key that this version
 * of the service exposes. GetNearlinkStatusAsync then builds a one-operation package, runs it
 * through the MfD service manager and reads a boolean from the operation output. An unknown
 * service version or a non-boolean output gives false rather than an error.
 */
using System.Collections.Generic;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.MfDServiceManager;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Nearlink;

internal sealed class GetCompanionStatusUtlCommand : IGetCompanionStatusCommand
{
    private readonly IMfDServiceManager _serviceManager;
    private readonly IAppLogger<GetCompanionStatusUtlCommand> _appLogger;

    public GetCompanionStatusUtlCommand(IMfDServiceManager serviceManager, IAppLogger<GetCompanionStatusUtlCommand> appLogger)
    {
        _serviceManager = serviceManager;
        _appLogger = appLogger;
    }

    public CommandPriority Priority => CommandPriority.Standard;

    public async Task<(Side Side, bool isPaired)[]> ExecuteAsync(ISessionState currentSessionState,
        Unit parameter,
        CancellationToken token)
    {
        // The "hi_state" name matches the service that NearlinkStatusProvider.IsNearlinkSupported
        // inspects.
        var nearlinkStatuses = await currentSessionState.ExecuteParallelOnActivatedUtlAsync("hi_state", DispatchData);
        return nearlinkStatuses;
    }

    private async Task<(Side Side, bool isPaired)> DispatchData(string sessionId, IHearingInstrument hi, UtlService service)
    {
        // Only the V2V0 and V1V1 services are read, each with its own operation path and output
        // key; any other version falls to the default and reports not paired.
        switch (service)
        {
            case HiStateServiceV2V0 hiStateV2V0:
                return await GetNearlinkStatusAsync(sessionId, hi, hiStateV2V0.GetNearlinkStatus, hiStateV2V0.NearlinkPartnerPresent);
            case HiStateServiceV1V1 hiStateV1V1:
                return await GetNearlinkStatusAsync(sessionId, hi, hiStateV1V1.GetNearlinkStatus, hiStateV1V1.NearlinkPartnerPresent);
            default:
                return (hi.Side, false);
        }
    }

    private async Task<(Side Side, bool isPaired)> GetNearlinkStatusAsync(string sessionId, IHearingInstrument hi, string operationKey, string parameterKey)
    {
        _appLogger.Debug("Trying to read nearlink status for {Side} HI...", hi.Side);
        // Throws InvalidOperationException when the catalog for this session and port lacks the
        // operation.
        var nearlinkStatusOperationDeclaration = _serviceManager.GetOperationDeclaration(operationKey, sessionId, hi.Port);
        var serviceOperationPackageBuilder = _serviceManager.CreateServiceOperationPackageBuilder(sessionId, hi.Port);
        // The operation takes no input parameters; infoServiceOperation is the handle whose Output
        // is read after the built package has been executed below.
        serviceOperationPackageBuilder.AddOperation(
            nearlinkStatusOperationDeclaration,
            new Dictionary<string, object>(),
            out var infoServiceOperation);
        await _serviceManager.ExecuteAsync(sessionId, hi.Port, serviceOperationPackageBuilder.Build());

        // A value of any type other than bool is reported as not paired.
        if (infoServiceOperation.Output[parameterKey] is bool nearlinkStatus)
        {
            _appLogger.Debug("Nearlink status for {Side} HI: {nearlinkStatus}", hi.Side, nearlinkStatus);
            return (hi.Side, nearlinkStatus);
        }

        _appLogger.Debug("Cannot read nearlink status for {Side} HI.", hi.Side);

        return (hi.Side, false);
    }
}
