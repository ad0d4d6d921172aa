/*
 * Writes one array of streaming band gains to every activated hearing instrument in parallel
 * through the legacy remote control manager.
 */
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.LegacyRemoteControlManager;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Equalizer.Streaming.Gatt;

public sealed class SetStreamingBandGainsGattCommand : ISetStreamingBandGainsCommand
{
    private readonly ILegacyRemoteControlManager legacyRemoteControlManager;

    public SetStreamingBandGainsGattCommand(ILegacyRemoteControlManager legacyRemoteControlManager)
    {
        this.legacyRemoteControlManager = legacyRemoteControlManager;
    }

    public CommandPriority Priority => CommandPriority.Standard;

    /// <summary>
    /// The same parameter array goes to each instrument, so left and right receive identical gains.
    /// Unit is returned only after every parallel write has been awaited.
    /// </summary>
    public async Task<Unit> ExecuteAsync(ISessionState currentSessionState, int[] parameter, CancellationToken token)
    {
        await currentSessionState.ExecuteParallelOnActivatedAsync((sessionId, hi)
            => SetStreamingBandGainsAsync(sessionId, hi, parameter));

        return Unit.Default;
    }

    /// <summary>
    /// Binds the shared gains to this instrument's session id and port.
    /// </summary>
    private Task SetStreamingBandGainsAsync(string sessionId, IHearingInstrument hi, int[] bandGains)
    {
        return legacyRemoteControlManager.SetStreamingBandGainsAsync(sessionId, hi.Port, bandGains);
    }
}
