/*
 * Unpairs the selected hearing instruments and resets pairing-related state. The steps run in
 * order against the previous session state. First, each side is disconnected and its BLE
 * reconnection stopped. Next, each side's port is unpaired through the unpair service. Then the
 * instrument cache, the pairing session storage and the BLE reconnection strategy storage are
 * cleared, and finally the factory returns a cleared session. Disconnect errors are logged and
 * swallowed; errors from the later steps are not caught and end the command before the remaining
 * steps run.
 */
using System.Reactive;
using Syrora.MpHal.HIConnectionManager;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Infrastructure.Cache;
using Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.State;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Services;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Infrastructure.Commands;

internal sealed class UnpairCommand : IUnpairCommand
{
    private readonly IHIConnectionManager _connectionManager;
    private readonly IUnpairService _unpairService;
    private readonly ICacheStorage _cacheStorage;
    private readonly ISessionStateFactory _sessionStateFactory;
    private readonly IPairingSessionStorage _pairingSessionStorage;
    private readonly IBleReconnectionStrategyStorage _bleStrategyStorage;
    private readonly IAppLogger _logger;

    public UnpairCommand(IHIConnectionManager connectionManager, IAppLogger<UnpairCommand> logger,
        IUnpairService unpairService, ICacheStorage cacheStorage, ISessionStateFactory sessionStateFactory,
        IPairingSessionStorage pairingSessionStorage, IBleReconnectionStrategyStorage bleStrategyStorage)
    {
        _connectionManager = connectionManager;
        _unpairService = unpairService;
        _cacheStorage = cacheStorage;
        _sessionStateFactory = sessionStateFactory;
        _pairingSessionStorage = pairingSessionStorage;
        _bleStrategyStorage = bleStrategyStorage;
        _logger = logger;
    }

    public async Task<ISessionState> ExecuteAsync(ISessionState previousSessionState, Unit parameter, CancellationToken token)
    {
        // Disconnect runs before unpairing and clearing, while the previous state still names both
        // ports.
        await SafeDisconnectAsync(previousSessionState);
        UnpairHearingAids(previousSessionState);
        await _cacheStorage.ClearCache();
        _pairingSessionStorage.Clear();
        _bleStrategyStorage.Clear();
        return _sessionStateFactory.ClearSession(previousSessionState);
    }

    public CommandPriority Priority => CommandPriority.High;

    private async Task SafeDisconnectAsync(ISessionState previousSessionState)
    {
        // Each side has its own try, so a failure on the left does not skip the right disconnect.
        try
        {
            if (previousSessionState.SelectedHearingInstruments?.Left != null)
            {
                var leftPort = previousSessionState.SelectedHearingInstruments.Left.Port;
                await _connectionManager.DisconnectAsync(previousSessionState.SessionId,
                    leftPort,
                    DisconnectOption.Stop);
                // Reached only if DisconnectAsync returns normally. When it throws, this side's
                // BLE reconnection is not stopped, and only the warning is logged.
                _connectionManager.StopBleReconnection(previousSessionState.SessionId, new[] { leftPort });
            }
        }
        catch (Exception e)
        {
            // Only the exception message is logged, and the exception is not rethrown, so the
            // right side and the unpair step still run.
            _logger.Warning("sessionId: ; infoMessage: problem with disconnect. {exceptionMessage}",
                e.Message);
        }

        try
        {
            if (previousSessionState.SelectedHearingInstruments?.Right != null)
            {
                var rightPort = previousSessionState.SelectedHearingInstruments.Right.Port;
                await _connectionManager.DisconnectAsync(previousSessionState.SessionId,
                    rightPort,
                    DisconnectOption.Stop);
                _connectionManager.StopBleReconnection(previousSessionState.SessionId, new[] { rightPort });
            }
        }
        catch (Exception e)
        {
            _logger.Warning("sessionId: ; infoMessage: problem with disconnect. {exceptionMessage}",
                e.Message);
        }
    }

    /// <summary>
    /// Unpairs by port and skips a side whose instrument or port is null or empty.
    /// SafeDisconnectAsync checks only that the instrument exists, so an empty port can still be
    /// passed to DisconnectAsync there.
    /// </summary>
    private void UnpairHearingAids(ISessionState previousSessionState)
    {
        var leftPort = previousSessionState.SelectedHearingInstruments?.Left?.Port;
        var rightPort = previousSessionState.SelectedHearingInstruments?.Right?.Port;

        if (!string.IsNullOrEmpty(leftPort))
        {
            _unpairService.UnpairDevice(leftPort);
        }

        if (!string.IsNullOrEmpty(rightPort))
        {
            _unpairService.UnpairDevice(rightPort);
        }
    }
}
