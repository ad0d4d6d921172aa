/*
 * Reads each activated instrument's main volume from volume_control and its tinnitus volume from
 * tinnitus, returning both per side as CombinedVolumeData. ExecuteAsync runs
 * GetInstrumentDataAsync in parallel through the session state; each call does up to two
 * UtlVolumeReader round trips, one per service found. UtlVolumeReader sends a volume and a mute
 * operation in one package and maps their outputs to VolumeData.
 */
using Syrora.MpHal.MfDServiceManager;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Volume.Utl;

using Unit = global::System.Reactive.Unit;

/// <summary>
/// Reads the main volume (volume_control) and the tinnitus volume (tinnitus) of every activated
/// instrument; a side without the service has no data for it.
/// </summary>
public sealed class GetVolumeDataUtlCommand : IGetVolumeDataCommand
{
    private readonly IMfDServiceManager _serviceManager;

    public GetVolumeDataUtlCommand(IMfDServiceManager serviceManager)
    {
        _serviceManager = serviceManager;
    }

    public CommandPriority Priority => CommandPriority.Standard;

    public async Task<HiData<CombinedVolumeData>> ExecuteAsync(ISessionState currentSessionState, Unit parameter, CancellationToken token)
    {
        var result = await currentSessionState.ExecuteParallelOnActivatedAsync((sessionId, hi) => GetInstrumentDataAsync(currentSessionState, sessionId, hi));

        // A missing side becomes CombinedVolumeData(null, null) rather than null, so both sides
        // always carry an object; a duplicated side would make SingleOrDefault throw.
        var leftData = result.SingleOrDefault(tuple => tuple.Item1 == Side.Left).Item2 ?? new CombinedVolumeData(null, null);
        var rightData = result.SingleOrDefault(tuple => tuple.Item1 == Side.Right).Item2 ?? new CombinedVolumeData(null, null);

        return new HiData<CombinedVolumeData>(leftData, rightData);
    }

    private async Task<(Side, CombinedVolumeData)> GetInstrumentDataAsync(ISessionState sessionState, string sessionId, IHearingInstrument hi)
    {
        var status = sessionState.GetStatusForHi(hi) as ActivatedStatus;

        // The two reads are awaited one after the other, so tinnitus is requested only after the
        // main read finishes; a missing or differently typed service leaves that half null.
        VolumeData? main = status?.GetService("volume_control") is VolumeControlServiceV1V1 volumeService
            ? await UtlVolumeReader.ReadAsync(_serviceManager, sessionId, hi, volumeService, volumeService.GetVolume, volumeService.GetMuteState)
            : null;
        VolumeData? tinnitus = status?.GetService("tinnitus") is TinnitusServiceV1V1 tinnitusService
            ? await UtlVolumeReader.ReadAsync(_serviceManager, sessionId, hi, tinnitusService, tinnitusService.GetVolume, tinnitusService.GetMuteState)
            : null;

        return (hi.Side, new CombinedVolumeData(main, tinnitus));
    }
}

/// <summary>
/// Reads one volume: the level with its range (value, min, max) and the mute state, as the
/// service's volume events carry them.
/// </summary>
internal static class UtlVolumeReader
{
    public static async Task<VolumeData?> ReadAsync(IMfDServiceManager serviceManager, string sessionId, IHearingInstrument hi,
        VolumeService service, string volumeOperation, string muteOperation)
    {
        // Both operations go into one package with empty argument lists, and the out handles
        // volume and mute are read only after the package has run.
        var package = serviceManager.CreateServiceOperationPackageBuilder(sessionId, hi.Port);
        package.AddOperation(serviceManager.GetOperationDeclaration(volumeOperation, sessionId, hi.Port), [], out var volume);
        package.AddOperation(serviceManager.GetOperationDeclaration(muteOperation, sessionId, hi.Port), [], out var mute);
        await serviceManager.ExecuteAsync(sessionId, hi.Port, package.Build());

        // The output keys come from the service object, so one reader serves both service kinds;
        // if value, min or max is missing the whole result is null.
        if (!volume.Output.TryGetValue(service.Value, out var value) ||
            !volume.Output.TryGetValue(service.Min, out var min) ||
            !volume.Output.TryGetValue(service.Max, out var max))
        {
            return null;
        }

        // An absent mute output counts as not muted. Example: outputs value 5, min 0, max 10 and
        // no mute entry give VolumeData(0, 10, 5, false).
        var muted = mute.Output.TryGetValue(service.Muted, out var mutedValue) && Convert.ToBoolean(mutedValue);
        return new VolumeData(Convert.ToInt32(min), Convert.ToInt32(max), Convert.ToInt32(value), muted);
    }
}
