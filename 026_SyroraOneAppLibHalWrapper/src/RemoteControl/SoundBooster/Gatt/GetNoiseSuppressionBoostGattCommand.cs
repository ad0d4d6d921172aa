/*
 * Reads the noise-suppression boost state from every activated hearing instrument in parallel and
 * combines the answers into one left/right pair. Each instrument is queried through the legacy
 * remote-control manager using its session id and port.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.LegacyRemoteControlManager;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.SoundBooster.Gatt;

public sealed class GetNoiseSuppressionBoostGattCommand(ILegacyRemoteControlManager legacyRemoteControlManager) : IGetNoiseSuppressionBoostCommand
{
    public CommandPriority Priority => CommandPriority.Standard;

    public async Task<HiData<bool?>> ExecuteAsync(ISessionState currentSessionState,
        Unit parameter,
        CancellationToken token)
    {
        var data = await currentSessionState.ExecuteParallelOnActivatedAsync(GetInstrumentData);
        // If no instrument reports a side, the default tuple supplies a null Enabled for that
        // side. If two instruments report the same side, SingleOrDefault throws.
        return new(data.SingleOrDefault(static tuple => tuple.Side == Side.Left).Enabled,
            data.SingleOrDefault(static tuple => tuple.Side == Side.Right).Enabled);
    }

    /// <summary>
    /// Tags the queried value with the instrument's side so the results can be sorted into left and
    /// right afterwards.
    /// </summary>
    private async Task<(Side Side, bool? Enabled)> GetInstrumentData(string sessionId, IHearingInstrument hi)
    {
        var isEnabled = await legacyRemoteControlManager.GetNoiseSuppressionBoostAsync(sessionId, hi.Port);
        return (hi.Side, isEnabled);
    }
}
