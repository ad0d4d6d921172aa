/*
 * Reads the streaming volume and mute state of instruments through their volume_control service.
 * ExecuteAsync lets the session state run the per-instrument read in parallel, steered by the
 * HiData<bool> parameter, then folds the (Side, VolumeData) tuples into one HiData;
 * UtlVolumeReader does the device round trip with the service's streaming operation names.
 */
using Syrora.MpHal.MfDServiceManager;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Volume.Utl;

/// <summary>
/// Reads the streaming volume (volume_control) of the selected sides' activated instruments.
/// </summary>
public sealed class GetStreamingVolumeDataUtlCommand : IGetStreamingVolumeDataCommand
{
    private readonly IMfDServiceManager _serviceManager;

    public GetStreamingVolumeDataUtlCommand(IMfDServiceManager serviceManager)
    {
        _serviceManager = serviceManager;
    }

    public CommandPriority Priority => CommandPriority.Standard;

    public async Task<HiData<VolumeData>> ExecuteAsync(ISessionState currentSessionState, HiData<bool> parameter, CancellationToken token)
    {
        var result = await currentSessionState.ExecuteParallelOnSelectedOrUnknownActivatedAsync(
            (sessionId, hi) => GetInstrumentDataAsync(currentSessionState, sessionId, hi), parameter);

        // A side with no tuple yields the default tuple, so its data is null; two tuples for the
        // same side would make SingleOrDefault throw.
        var leftData = result.SingleOrDefault(tuple => tuple.Item1 == Side.Left).Item2;
        var rightData = result.SingleOrDefault(tuple => tuple.Item1 == Side.Right).Item2;

        return new HiData<VolumeData>(leftData, rightData);
    }

    private async Task<(Side, VolumeData)> GetInstrumentDataAsync(ISessionState sessionState, string sessionId, IHearingInstrument hi)
    {
        var status = sessionState.GetStatusForHi(hi) as ActivatedStatus;

        // Null when the instrument's status is not ActivatedStatus or its volume_control service
        // is missing or not a VolumeControlServiceV1V1; UtlVolumeReader itself can also return
        // null.
        var data = status?.GetService("volume_control") is VolumeControlServiceV1V1 volumeService
            ? await UtlVolumeReader.ReadAsync(_serviceManager, sessionId, hi, volumeService, volumeService.GetStreamingVolume, volumeService.GetStreamingMuteState)
            : null;

        return (hi.Side, data);
    }
}
