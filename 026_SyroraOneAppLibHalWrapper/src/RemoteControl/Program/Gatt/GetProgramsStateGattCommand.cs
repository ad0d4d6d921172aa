/*
 * Reads the currently selected program of each activated hearing instrument and returns it per
 * side, paired with that instrument's port. Each instrument is queried on its own through the
 * legacy remote control manager, and nothing is cached.
 */
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.LegacyRemoteControlManager;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Dto;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Program.Gatt;

public sealed class GetProgramsStateGattCommand : IGetProgramsStateCommand
{
    private readonly ILegacyRemoteControlManager _legacyRemoteControlManager;

    public GetProgramsStateGattCommand(ILegacyRemoteControlManager legacyRemoteControlManager)
    {
        _legacyRemoteControlManager = legacyRemoteControlManager;
    }

    public CommandPriority Priority => CommandPriority.Standard;

    public async Task<HiData<HalSelectedProgram>> ExecuteAsync(ISessionState currentSessionState,
        Unit parameter,
        CancellationToken token)
    {
        var instrumentResults = await currentSessionState.ExecuteParallelOnActivatedAsync(GetInstrumentData);
        // There is no empty fallback here: a side with no activated instrument gets the default
        // value of HalSelectedProgram, and SingleOrDefault throws if two instruments report the
        // same side.
        var left = instrumentResults.SingleOrDefault(tuple => tuple.Side == Side.Left).Programs;
        var right = instrumentResults.SingleOrDefault(tuple => tuple.Side == Side.Right).Programs;

        return new HiData<HalSelectedProgram>(left, right);
    }

    private async Task<(Side Side, HalSelectedProgram Programs)> GetInstrumentData(string sessionId,
        IHearingInstrument hi)
    {
        var program = await _legacyRemoteControlManager.GetProgramAsync(sessionId, hi.Port);
        // Each side's entry carries the port it was read from as well as the program.
        return (hi.Side, new HalSelectedProgram(hi.Port, program));
    }
}
