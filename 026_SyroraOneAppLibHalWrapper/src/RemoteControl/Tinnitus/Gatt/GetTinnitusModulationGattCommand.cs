/*
 * Reads the tinnitus modulation from each activated hearing instrument through the legacy remote
 * control manager, querying the sides in parallel. The per-side replies are mapped into the
 * contract type, and a side that is not activated gets a default value.
 */
using System.Reactive;
using System.Threading;
using Syrora.MpHal.LegacyRemoteControlManager;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Tinnitus;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Tinnitus.Gatt;

public sealed class GetTinnitusModulationGattCommand(ILegacyRemoteControlManager legacyRemoteControlManager)
    : IGetTinnitusModulationCommand
{
    public async Task<HiData<TinnitusModulation>> ExecuteAsync(ISessionState currentSessionState, Unit parameter,
        CancellationToken token)
    {
        var modulationPerSide = await currentSessionState.ExecuteParallelOnActivatedAsync(GetModulation);

        // SingleOrDefault on a value tuple yields a default tuple when no reply matches, so
        // Modulation is then the default value. It throws if two replies carry the same side.
        var leftModulation = modulationPerSide.SingleOrDefault(tuple => tuple.Side == Side.Left).Modulation;
        var rightModulation = modulationPerSide.SingleOrDefault(tuple => tuple.Side == Side.Right).Modulation;

        return new HiData<TinnitusModulation>(
            leftModulation.FromGattModulationInfo(),
            rightModulation.FromGattModulationInfo()
        );
    }

    /// <summary>
    /// Tags each reply with its instrument's side, so the parallel results can be split by side
    /// afterwards.
    /// </summary>
    private async Task<(Side Side, TinnitusModulationInfo Modulation)> GetModulation(
        string sessionId,
        Hal.Session.Contracts.HearingInstrument.IHearingInstrument hi)
    {
        var modulation = await legacyRemoteControlManager.GetTinnitusModulationAsync(sessionId, hi.Port);

        return (hi.Side, modulation);
    }

    public CommandPriority Priority => CommandPriority.Standard;
}
