/*
 * Writes a tinnitus modulation choice to the left and right activated instruments through the
 * legacy remote control manager. Both sides are sent concurrently and the command waits for both.
 * Mask is never sent; every other value switches modulation on or off and carries the mapped type.
 */
using System.Reactive;
using System.Threading;
using Syrora.MpHal.LegacyRemoteControlManager;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Tinnitus;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.InternalFramework;
using TinnitusModulationType = Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Tinnitus.TinnitusModulationType;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Tinnitus.Gatt;

public sealed class SetTinnitusModulationGattCommand(ILegacyRemoteControlManager legacyRemoteControlManager)
    : ISetTinnitusModulationCommand
{
    public async Task<Unit> ExecuteAsync(ISessionState currentSessionState, TinnitusModulationType parameter,
        CancellationToken token)
    {
        // Mask returns at once without contacting either instrument.
        if (parameter == TinnitusModulationType.Mask)
        {
            return Unit.Default;
        }

        // Both tasks start before the await, so the two writes overlap. WhenAll waits for both and
        // then surfaces a failure from either side.
        var leftTask = SendModulationAsync(currentSessionState, Side.Left, parameter);
        var rightTask = SendModulationAsync(currentSessionState, Side.Right, parameter);

        await Task.WhenAll(leftTask, rightTask);

        return Unit.Default;
    }

    private async Task SendModulationAsync(ISessionState currentSessionState, Side side,
        TinnitusModulationType parameter)
    {
        // A side with no activated instrument is skipped without error, so a session with one
        // activated instrument writes only that side.
        var hi = currentSessionState.GetActivatedInstruments().FirstOrDefault(hi => hi.Side == side);

        if (hi != null)
        {
            // The enable flag is true for every type except Off. The type is still mapped and sent
            // when the value is Off.
            await legacyRemoteControlManager.SetTinnitusModulationAsync(
                currentSessionState.SessionId,
                hi.Port,
                parameter != TinnitusModulationType.Off,
                parameter.ToGattModulationType()
            );
        }
    }

    public CommandPriority Priority => CommandPriority.Standard;
}
