/*
 * Reads whether volume persistence is enabled on the left and right hearing instruments.
 * ExecuteAsync hands DispatchData to the session state's ExecuteParallelOnActivatedUtlAsync for
 * the "volume_control" service and gets back one (side, isEnabled) tuple per instrument it was run
 * for. DispatchData sends a VolumeControlServiceV1V2 to GetPersistenceDataAsync, which runs a
 * single GetVolumePersisted operation and maps the text reply to a bool. The per-side tuples are
 * then packed into HiData.
 */
using Syrora.MpHal.MfDServiceManager;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Volume.Utl;

public sealed class GetVolumePersistencyUtlCommand :
    IGetVolumePersistencyCommand
{
    private readonly IMfDServiceManager _serviceManager;

    public GetVolumePersistencyUtlCommand(
        IMfDServiceManager serviceManager)
    {
        _serviceManager = serviceManager;
    }

    public CommandPriority Priority => CommandPriority.Standard;

    public bool CanBeBundled => true;

    public async Task<HiData<bool?>> ExecuteAsync(ISessionState currentSessionState,
        global::System.Reactive.Unit parameter, CancellationToken token)
    {
        // Each tuple pairs an instrument's side with its persistence flag, and the two lookups
        // below pick one tuple per side.
        var result = await currentSessionState.ExecuteParallelOnActivatedUtlAsync("volume_control",
            DispatchData);

        // Default to false if no data is available
        var leftChannelEnabled = result.SingleOrDefault(tuple => tuple.side == Side.Left).isEnabled;
        // As with the left side, SingleOrDefault throws if more than one tuple carries the same
        // side.
        var rightChannelEnabled = result.SingleOrDefault(tuple => tuple.side == Side.Right).isEnabled;

        // Both values are plain bools widened to bool?, so neither slot of the returned HiData is
        // ever null from this method.
        return new HiData<bool?>(leftChannelEnabled, rightChannelEnabled);
    }

    private async Task<(Side side, bool isEnabled)> DispatchData(string sessionId,
                                                                 IHearingInstrument hi,
                                                                 UtlService service)
    {
        // Only VolumeControlServiceV1V2 is queried; any other service instance reports false for
        // that side without sending an operation.
        switch (service)
        {
            case VolumeControlServiceV1V2 volumeControlService:
                return await GetPersistenceDataAsync(sessionId, hi, volumeControlService);
            default:
                return (side: hi.Side,
                    isEnabled: false);
        }
    }

    private async Task<(Side side, bool isEnabled)> GetPersistenceDataAsync(string sessionId,
                                                                            IHearingInstrument hi,
                                                                            VolumeControlServiceV1V2 service)
    {
        // The package builder and the operation declaration are both scoped to this session and to
        // the instrument's port.
        var executePackage = _serviceManager.CreateServiceOperationPackageBuilder(sessionId, hi.Port);
        var declaration = _serviceManager.GetOperationDeclaration(service.GetVolumePersisted, sessionId, hi.Port);

        // The operation takes no input, and outputData is read only after the built package has
        // been executed, so the lookup below must stay after the await.
        executePackage.AddOperation(declaration, [], out var outputData);
        await _serviceManager.ExecuteAsync(sessionId, hi.Port, executePackage.Build());
        var response = outputData.Output[service.IsVolumePersistedKey];

        // Only the exact string "Enabled" gives true, while "Disabled" and any other value,
        // including a different casing, give false.
        var isEnabled = response switch
        {
            "Enabled" => true,
            "Disabled" => false,
            _ => false
        };

        return (side: hi.Side, isEnabled: isEnabled);
    }
}
