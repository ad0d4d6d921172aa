/*
 * Applies a new hearing-instrument selection to the session. The group is saved to the cache
 * first. A pairing session id is then chosen from the previous session state, the stored id and
 * whether any side's serial number changed, and the session state factory builds the new state
 * from it. Because the cache save comes first, a failure there throws before any session state is
 * built.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Infrastructure.Cache;
using Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.State;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Infrastructure.Commands;

internal sealed class SelectCommand : ISelectCommand
{
    private readonly ICacheStorage _cacheStorage;
    private readonly ISessionStateFactory _sessionStateFactory;
    private readonly IPairingSessionStorage _pairingSessionStorage;
    private readonly IAppLogger<SelectCommand> _appLogger;

    public SelectCommand(ICacheStorage cacheStorage, ISessionStateFactory sessionStateFactory,
        IPairingSessionStorage pairingSessionStorage, IAppLogger<SelectCommand> appLogger)
    {
        _cacheStorage = cacheStorage;
        _sessionStateFactory = sessionStateFactory;
        _pairingSessionStorage = pairingSessionStorage;
        _appLogger = appLogger;
    }

    public CommandPriority Priority => CommandPriority.High;

    public async Task<ISessionState> ExecuteAsync(ISessionState previousSessionState, InstrumentsGroup instrumentsGroup,
        CancellationToken token)
    {
        await _cacheStorage.SaveInstrumentGroupCacheAsync(instrumentsGroup);
        var previousPairingSessionId = previousSessionState.PairingSessionId;
        var storagePairingSessionId = await _pairingSessionStorage.GetPairingSessionId();

        // The first matching switch arm wins. With no serial change, previous "A" gives "A", and
        // previous "" with stored "B" gives "B". Previous "" with stored null or "" gives a new
        // id, and any serial number change gives a new id. A null previous id matches none of the
        // "" arms, so it falls to the last two and is returned as null when nothing changed.
        var pairingSessionId = GetPairingSessionId(previousPairingSessionId, storagePairingSessionId, SerialNumberHasChanged(previousSessionState.SelectedHearingInstruments, instrumentsGroup));
        _appLogger.Debug("Assigned PairingSessionId: {pairingSessionId}, previous: {previous}", pairingSessionId, previousPairingSessionId);
        return _sessionStateFactory.WithSelectionChange(previousSessionState, instrumentsGroup, pairingSessionId);
    }

    /*
     * previousSessionState.PairingSessionId:   generate new if empty, use if not empty
     * storagePairingSessionId:    generate new if empty, use if not empty, generate new if serialNumber changed
     */
    private string GetPairingSessionId(string previous, string storage, bool serialNumberChanged) =>
        (previous, storage, serialNumberChanged) switch
        {
            ("", null, _)          => _pairingSessionStorage.GeneratePairingSessionId(),
            ("", "", _)            => _pairingSessionStorage.GeneratePairingSessionId(),
            ("", _, false)         => storage,
            ("", _, true)          => _pairingSessionStorage.GeneratePairingSessionId(),
            (_, _, true)           => _pairingSessionStorage.GeneratePairingSessionId(),
            (_, _, false)          => previous
        };

    private static bool SerialNumberHasChanged(InstrumentsGroup previousSelection, InstrumentsGroup newSelection)
    {
        // When no instrument was selected before, this reports no change, so the previous or
        // stored id can be kept.
        if (previousSelection.HasAnyHi == false)
            return false;

        var leftSerialNumberHasChanged = HiSerialNumberHasChanged(previousSelection.Left, newSelection.Left);
        var rightSerialNumberHasChanged = HiSerialNumberHasChanged(previousSelection.Right, newSelection.Right);
        return leftSerialNumberHasChanged || rightSerialNumberHasChanged;
    }

    /// <summary>
    /// Both null means no change. If only one side is null, a value is compared with null, so
    /// adding or removing an instrument counts as a change unless the other's serial number is
    /// itself null. Example: previous left serial X and new left null give true.
    /// </summary>
    internal static bool HiSerialNumberHasChanged(IHearingInstrument? previousInstrument, IHearingInstrument? newInstrument)
    {
        if (previousInstrument is null && newInstrument is null)
            return false; //both are null
        return previousInstrument?.GetSerialNumber() != newInstrument?.GetSerialNumber();
    }
}
