/*
 * Applies per-side incomplete-remote-fitting flags to the session state. A flagged side gets a
 * fresh IncompleteFitting status, while an unflagged side keeps its existing status object. When a
 * flag disagrees with the selected instrument's RecoverableSettingsFound, that instrument is
 * replaced by a DetectedHearingInstrument built with the flag, and the selection is changed before
 * the statuses. The previous state is returned as is when neither instruments nor status
 * references change.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.State;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection.Infrastructure.Commands;

/// <summary>
/// Carries one incomplete-remote-fitting flag per side along with the instruments.
/// </summary>
public sealed record UpdateIncompleteRemoteFittingStateCommandParameters(
        IHearingInstrument[] Instruments,
        bool IsLeftIncompleteRemoteFitting,
        bool IsRightIncompleteRemoteFitting);

internal sealed class UpdateIncompleteRemoteFittingStateCommand : IUpdateIncompleteRemoteFittingStateCommand
{
    private readonly ISessionStateFactory _sessionStateFactory;

    public UpdateIncompleteRemoteFittingStateCommand(ISessionStateFactory sessionStateFactory)
    {
        _sessionStateFactory = sessionStateFactory;
    }

    public CommandPriority Priority => CommandPriority.High;

    public Task<ISessionState> ExecuteAsync(
        ISessionState previousSessionState,
        UpdateIncompleteRemoteFittingStateCommandParameters commandParameter,
        CancellationToken token)
    {
        var leftConnectionStatus = GetNewConnectionStatus(
            previousSessionState,
            Side.Left,
            commandParameter.IsLeftIncompleteRemoteFitting);

        var rightConnectionStatus = GetNewConnectionStatus(
            previousSessionState,
            Side.Right,
            commandParameter.IsRightIncompleteRemoteFitting);

        // When every selected instrument already matches its flag, no selection change is made and
        // only the statuses may change.
        if (!IsUpdateToRecoverableSettingsFoundRequired(
            previousSessionState,
            commandParameter.IsLeftIncompleteRemoteFitting,
            commandParameter.IsRightIncompleteRemoteFitting))
        {
            // No update required, just update the connection status
            var stateToReturn = ConnectionStatusDiffers(previousSessionState, leftConnectionStatus, rightConnectionStatus)
                ? _sessionStateFactory.WithConnectionStatusChange(
                    previousSessionState,
                    leftConnectionStatus,
                    rightConnectionStatus)
                : previousSessionState;

            return Task.FromResult(stateToReturn);
        }

        var left = CreateInstrumentWithUpdatedHasRecoverableSettingsFound(
            previousSessionState.SelectedHearingInstruments.Left,
            commandParameter.IsLeftIncompleteRemoteFitting);

        var right = CreateInstrumentWithUpdatedHasRecoverableSettingsFound(
            previousSessionState.SelectedHearingInstruments.Right,
            commandParameter.IsRightIncompleteRemoteFitting);

        var selectedInstruments = new InstrumentsGroup(left, right);

        var availableInstrumentsState = _sessionStateFactory.WithSelectionChange(
            previousSessionState,
            selectedInstruments,
            previousSessionState.PairingSessionId);

        // The status change is layered on the state with the new selection, not on
        // previousSessionState, so both changes are kept.
        var sessionStateToReturn = ConnectionStatusDiffers(previousSessionState, leftConnectionStatus, rightConnectionStatus)
            ? _sessionStateFactory.WithConnectionStatusChange(
                availableInstrumentsState,
                leftConnectionStatus,
                rightConnectionStatus)
            : availableInstrumentsState;

        return Task.FromResult(sessionStateToReturn);
    }

    private static bool IsUpdateToRecoverableSettingsFoundRequired(
        ISessionState sessionState,
        bool leftRecoverableSettingsFound,
        bool rightRecoverableSettingsFound)
    {
        // A missing instrument counts as false. Example: with no left instrument and a left flag
        // of true, the values are not equal, so an update is required, though the null instrument
        // stays null after the update.
        bool leftRecoverableSettingsNotEqual =
            (sessionState.SelectedHearingInstruments.Left?.RecoverableSettingsFound ?? false)
            != leftRecoverableSettingsFound;

        bool rightRecoverableSettingsNotEqual =
            (sessionState.SelectedHearingInstruments.Right?.RecoverableSettingsFound ?? false)
            != rightRecoverableSettingsFound;

        return leftRecoverableSettingsNotEqual || rightRecoverableSettingsNotEqual;
    }

    private static ConnectionStatus GetNewConnectionStatus(
        ISessionState sessionState,
        Side side,
        bool isIncompleteRemoteFittingOnSide)
    {
        if (isIncompleteRemoteFittingOnSide)
        {
            return new IncompleteFitting();
        }

        // Returns the very same object held by the state, which lets ConnectionStatusDiffers see
        // an unflagged side as unchanged by reference.
        return side == Side.Left
            ? sessionState.LeftConnectionStatus
            : sessionState.RightConnectionStatus;
    }

    private static IHearingInstrument? CreateInstrumentWithUpdatedHasRecoverableSettingsFound(
        IHearingInstrument? instrument,
        bool isIncompleteRemoteFittingOnSide)
    {
        if (instrument == null)
        {
            return null;
        }

        // A matching instance is reused as is, so only a mismatching side gets a new object.
        if (instrument.RecoverableSettingsFound == isIncompleteRemoteFittingOnSide)
        {
            return instrument;
        }

        return new DetectedHearingInstrument(
            instrument,
            isIncompleteRemoteFittingOnSide);
    }

    private static bool ConnectionStatusDiffers(
        ISessionState sessionState,
        ConnectionStatus leftConnectionStatus,
        ConnectionStatus rightConnectionStatus)
    {
        // Compares by reference, not by value. An unflagged side never differs, while a flagged
        // side always does, because GetNewConnectionStatus creates a new IncompleteFitting each
        // time, even if the previous status was already one.
        return !ReferenceEquals(sessionState.LeftConnectionStatus, leftConnectionStatus) ||
            !ReferenceEquals(sessionState.RightConnectionStatus, rightConnectionStatus);
    }
}
