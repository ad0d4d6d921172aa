/*
 * Builds the session state for an instrument group restored from cache. It reads the stored
 * pairing session id and applies the group as the new selection through the factory. It then sets
 * the connection status on that result, so each side present in the group starts out disconnected.
 */
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.State;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Infrastructure.Commands;

internal sealed class RestoreHearingInstrumentsFromCacheCommand : IRestoreHearingInstrumentsFromCacheCommand
{
    private readonly ISessionStateFactory _sessionStateFactory;
    private readonly IPairingSessionStorage _pairingSessionStorage;

    public RestoreHearingInstrumentsFromCacheCommand(
        ISessionStateFactory sessionStateFactory,
        IPairingSessionStorage pairingSessionStorage)
    {
        _sessionStateFactory = sessionStateFactory;
        _pairingSessionStorage = pairingSessionStorage;
    }

    public CommandPriority Priority => CommandPriority.Standard;
    public async Task<ISessionState> ExecuteAsync(ISessionState previousSessionState,
        InstrumentsGroup instrumentsGroup,
        CancellationToken token)
    {
        // With the storage implementation shown, this is an empty string when no id is kept in
        // preferences or in the repository.
        var pairingSessionId = await _pairingSessionStorage.GetPairingSessionId();
        var state = _sessionStateFactory.WithSelectionChange(previousSessionState, instrumentsGroup, pairingSessionId);
        // A missing side gets null rather than a status, so a group with only Left yields
        // (DisconnectedStatus, null).
        return _sessionStateFactory.WithConnectionStatusChange(
            state,
            instrumentsGroup.Left is null ? null : new DisconnectedStatus(),
            instrumentsGroup.Right is null ? null : new DisconnectedStatus());
    }
}
