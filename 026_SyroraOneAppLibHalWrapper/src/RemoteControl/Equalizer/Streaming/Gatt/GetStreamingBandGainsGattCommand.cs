/*
 * Reads the streaming equalizer band gains from every activated hearing instrument in parallel
 * through the legacy remote control manager. It returns the one array that is most likely to hold
 * real settings.
 */
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.LegacyRemoteControlManager;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Equalizer.Streaming.Gatt;

public sealed class GetStreamingBandGainsGattCommand : IGetStreamingBandGainsCommand
{
    private readonly ILegacyRemoteControlManager legacyRemoteControlManager;

    public GetStreamingBandGainsGattCommand(ILegacyRemoteControlManager legacyRemoteControlManager)
    {
        this.legacyRemoteControlManager = legacyRemoteControlManager;
    }

    public CommandPriority Priority => CommandPriority.Standard;

    /// <summary>
    /// Arrays are chosen in this order: the first one with any non-zero gain, then the first
    /// all-zero one longer than one element, else an empty array. For example, left [0,0,0] and
    /// right [2,0,0] give [2,0,0]. A lone [0] or empty arrays give [].
    /// </summary>
    public async Task<int[]> ExecuteAsync(ISessionState currentSessionState, Unit parameter, CancellationToken token)
    {
        var result = await currentSessionState.ExecuteParallelOnActivatedAsync(GetInstrumentData);

        // Try to prioritise any possible non-default gains
        return result.FirstOrDefault(x => x.Any(element => element != 0))
               ?? result.FirstOrDefault(x => x.All(element => element == 0) && x.Length > 1)
               ?? [];
    }

    /// <summary>
    /// Adapts the manager call to the per-instrument delegate shape by passing the instrument's
    /// port.
    /// </summary>
    private async Task<int[]> GetInstrumentData(string sessionId, IHearingInstrument hi)
    {
        return await legacyRemoteControlManager.GetStreamingBandGainsAsync(sessionId, hi.Port);
    }
}
