/*
 * Selects a program on each activated hearing instrument whose side is covered by the program's
 * presence, through the legacy remote control manager. Instruments on other sides are skipped. The
 * command returns Unit after awaiting the per-instrument calls.
 */
using Syrora.MpHal.LegacyRemoteControlManager;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Program.Gatt;

public sealed class SetProgramGattCommand : ISetProgramCommand
{
    private readonly ILegacyRemoteControlManager _legacyRemoteControlManager;

    public SetProgramGattCommand(ILegacyRemoteControlManager legacyRemoteControlManager)
    {
        _legacyRemoteControlManager = legacyRemoteControlManager;
    }

    public CommandPriority Priority => CommandPriority.Standard;

    public async Task<Unit> ExecuteAsync(ISessionState currentSessionState,
        HearingAidProgram program,
        CancellationToken token)
    {
        await currentSessionState.ExecuteParallelOnActivatedAsync((sessionId, hi) => SetProgramAsync(sessionId, hi, program));
        return Unit.Default;
    }

    private Task SetProgramAsync(string sessionId, IHearingInstrument hi, HearingAidProgram program)
    {
        // When the presence does not match this instrument's side, the call completes at once and
        // sends no request to the device.
        if (!program.ProgramPresence.CheckIfSideMatches(hi.Side))
        {
            // Side not supported
            return Task.CompletedTask;
        }

        // The program is selected on the device by its Id alone.
        return _legacyRemoteControlManager.SetProgramAsync(sessionId, hi.Port, program.Id);
    }
}
