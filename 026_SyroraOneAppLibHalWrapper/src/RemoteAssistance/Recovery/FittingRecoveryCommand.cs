/*
 * Recovers a hearing instrument as a command. It first reconnects the instrument with a reboot,
 * unless the instrument is already in update state, and then asks the fitting manager to restore
 * its settings for the current session. Both steps use the session id and the instrument port, and
 * they run strictly in that order.
 */
using Syrora.MpHal.FittingManager;
using Syrora.MpHal.HIConnectionManager;
using Syrora.OneApp.Lib.Hal.RemoteAssistance.Contracts.Recovery;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using System.Reactive;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteAssistance.Recovery;

public sealed class FittingRecoveryCommand : IFittingRecoveryCommand
{
    private IFittingManager _fittingManager;
    private IHIConnectionManager _connectionManager;

    public FittingRecoveryCommand(IFittingManager fittingManager, IHIConnectionManager connectionManager)
    {
        _fittingManager = fittingManager;
        _connectionManager = connectionManager;
    }

    public CommandPriority Priority => CommandPriority.Standard;

    public async Task<Unit> ExecuteAsync(ISessionState currentSessionState, IHearingInstrument instrument, CancellationToken token)
    {
        // The awaits keep the steps ordered, so the restore starts only after the reboot connect
        // has completed; an instrument already in update state skips the reboot and goes straight
        // to the restore.
        await RebootForRecoveryModeConnections(currentSessionState, instrument);
        await RecoverInstrument(currentSessionState, instrument);
        return Unit.Default;
    }

    private async Task RecoverInstrument(ISessionState currentSessionState, IHearingInstrument instrument)
    {
        await _fittingManager.RestoreSettingsAsync(currentSessionState
            .SessionId, instrument.Port);
    }

    private async Task RebootForRecoveryModeConnections(ISessionState currentSessionState
        , IHearingInstrument instrument)
    {
        if (!instrument.IsInUpdateState())
        {
            await _connectionManager.ConnectAsync(currentSessionState.SessionId,
                instrument.Port,
                instrument.IdentificationData.SerialNumber,
                ConnectionOption.Reboot
            );
        }
    }
}
