/*
 * Sends one requested noise-suppression boost state to every activated hearing instrument in
 * parallel through the legacy remote-control manager. Nothing is read back from the instruments,
 * and the command returns Unit once all the writes have finished.
 */
using System;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.LegacyRemoteControlManager;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.SoundBooster.Gatt;

public sealed class SetNoiseSuppressionBoostGattCommand(ILegacyRemoteControlManager legacyRemoteControlManager)
    : ISetNoiseSuppressionBoostCommand
{
    public CommandPriority Priority => CommandPriority.Standard;

    public async Task<Unit> ExecuteAsync(ISessionState currentSessionState,
        bool parameter,
        CancellationToken token)
    {
        // The lambda captures the requested state, so every instrument receives the same value.
        await currentSessionState
            .ExecuteParallelOnActivatedAsync((session, instrument) => SetBoosterState(session, instrument, parameter));

        return Unit.Default;
    }

    /// <summary>
    /// Addresses the instrument by session id and port.
    /// </summary>
    private Task SetBoosterState(string sessionId, IHearingInstrument hearingInstrument, bool isEnabled)
    {
        return legacyRemoteControlManager.SetNoiseSuppressionBoostAsync(sessionId, hearingInstrument.Port, isEnabled);
    }
}
