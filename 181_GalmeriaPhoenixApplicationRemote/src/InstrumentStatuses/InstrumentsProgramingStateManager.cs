/*
 * Tracks the left and right instrument programming states and one combined notification for the
 * user, as a singleton exported under two interfaces. Connection and selection updates go through
 * OnConnectionStatusChanged. It recomputes each side with
 * InstrumentProgrammingStateManagerUtils.GetHiState from that side's previous state, then
 * publishes a state-changed event and works out the notification again. The notification setter
 * publishes its own event only when the value actually changes. A countdown timer keeps the
 * Synced, ConnectionError and Error notifications visible for a while, and then they turn into
 * Ready. SetConnecting resets isConnectCompleted and uploadErrorOccured when a connect begins;
 * OnConnectCompleted and the first upload error set them again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.RemoteAssistance.ConnectionStatus;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;
using Galmeria.Phoenix.CommonUI.Support.ConnectDetect;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI.Support;
using HiProgrammingState = Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.HearingInstrumentProgrammingState;

namespace Galmeria.Phoenix.Application.RemoteAssistance.InstrumentStatuses;

[Export(
    typeof(IKnowRemoteAssistanceHiStatuses),
    typeof(IHearingInstrumentsProgrammingStateManager),
    IsSingleton = true
)]
public class InstrumentsProgramingStateManager : IKnowRemoteAssistanceHiStatuses, IHearingInstrumentsProgrammingStateManager
{
    /// <summary>
    /// How long Synced, ConnectionError or Error stays on screen before OnCountdownZero replaces it
    /// with Ready.
    /// </summary>
    private static readonly TimeSpan TimerInterval = TimeSpan.FromSeconds(7);
    private readonly Lazy<ISelectionSupport> selectionSupport;
    private readonly Lazy<ITemporarySessionManager> temporarySessionManager;
    private readonly Lazy<IEventAggregator> eventAggregator;
    private readonly Lazy<ISmartSpeakerModuleEventHandler> smartSpeakerModuleEventHandler;
    private readonly Lazy<ICountdownTimer> timer;
    /// <summary>
    /// Passed to GetHiState to allow the Connected transitions. It is false from SetConnecting
    /// until OnConnectCompleted.
    /// </summary>
    private bool isConnectCompleted;
    /// <summary>
    /// Lets the first Error after a connect start raise the Error notification on its own. After
    /// that, errors count only in the combinations checked in CheckAndManageIfUploadErrorOccured.
    /// </summary>
    private bool uploadErrorOccured;
    /// <summary>
    /// The property returns this same object, and Left and Right are written through it in place.
    /// Writes made through the property and through the field therefore change the same values.
    /// </summary>
    private Sideable<HearingInstrumentProgrammingState> hearingInstrumentProgrammingState;
    private InstrumentsProgrammingNotification instrumentsProgrammingNotification;

    [ImportingConstructor]
    public InstrumentsProgramingStateManager(
        Lazy<ISelectionSupport> selectionSupport,
        Lazy<ITemporarySessionManager> temporarySessionManager,
        Lazy<IEventAggregator> eventAggregator,
        Lazy<ICountdownTimer> timer,
        Lazy<ISmartSpeakerModuleEventHandler> smartSpeakerModuleEventHandler)
    {
        this.timer = timer;
        // Both sides start as NotPresent, the same state Clear restores.
        hearingInstrumentProgrammingState = new() { Left = HiProgrammingState.NotPresent, Right = HiProgrammingState.NotPresent };
        instrumentsProgrammingNotification = InstrumentsProgrammingNotification.None;
        this.selectionSupport = selectionSupport;
        this.temporarySessionManager = temporarySessionManager;
        this.eventAggregator = eventAggregator;
        this.smartSpeakerModuleEventHandler = smartSpeakerModuleEventHandler;
    }

    /// <summary>
    /// Writes the field directly, so no notification event is published, and the countdown timer is
    /// left running.
    /// </summary>
    public void Clear()
    {
        instrumentsProgrammingNotification = InstrumentsProgrammingNotification.None;
        hearingInstrumentProgrammingState.Left = HiProgrammingState.NotPresent;
        hearingInstrumentProgrammingState.Right = HiProgrammingState.NotPresent;
    }

    public Sideable<HearingInstrumentProgrammingState> HearingInstrumentProgrammingState => hearingInstrumentProgrammingState;

    public InstrumentsProgrammingNotification InstrumentsProgrammingNotification
    {
        get => instrumentsProgrammingNotification;
        private set
        {
            // Setting the same value again publishes nothing, so subscribers see only real
            // changes.
            if (value == instrumentsProgrammingNotification)
            {
                return;
            }
            instrumentsProgrammingNotification = value;
            eventAggregator.Value.Publish(new InstrumentsProgrammingNotificationChangedEvent());
        }
    }

    /// <summary>
    /// Selection changes are ignored while either side is HiConnecting, so switching the selection
    /// cannot overwrite a connect in progress.
    /// </summary>
    public void OnSelectionChanged(Sideable<ConnectInfo?> connectionInfo, string? fittingSessionId)
    {
        if (IsAnyHearingInstrumentConnecting())
        {
            return;
        }

        OnConnectionStatusChanged(connectionInfo, fittingSessionId);
    }

    public void OnConnectionStatusChanged(Sideable<ConnectInfo?> connectionInfo, string? fittingSessionId)
    {
        // this SPECIFIC "do-block" needs to be first
        if (connectionInfo.IsInStatus(InstrumentConnectionStatus.Connecting))
        {
            // Resetting isConnectCompleted before the per-side computation stops GetHiState from
            // using the completed flag left over from the previous connection.
            SetConnecting();
        }

        // Snapshot of both sides taken before recomputing them, used below to detect a change.
        var pr = HearingInstrumentProgrammingState.Right;
        var pl = HearingInstrumentProgrammingState.Left;

        // The string comparison means a null fittingSessionId matches only when no session owns
        // the medium connection either.
        var sessionOwnsMediumConnection = temporarySessionManager.Value.SessionThatOwnsMediumConnection == fittingSessionId;
        // A side is computed when the report includes it or the selection has that instrument;
        // otherwise it becomes NotPresent. A side listed among the smart speaker module's
        // DisconnectedSides is forced to Error.
        hearingInstrumentProgrammingState.Right = connectionInfo.HasSide(StrictSide.Right) || selectionSupport.Value.HasRightInstrument
            ? InstrumentProgrammingStateManagerUtils.GetHiState(connectionInfo.Value(StrictSide.Right),
                sessionOwnsMediumConnection,
                HearingInstrumentProgrammingState.Right,
                isConnectCompleted,
                smartSpeakerModuleEventHandler.Value.DisconnectedSides.Contains(StrictSide.Right))
            : HiProgrammingState.NotPresent;

        hearingInstrumentProgrammingState.Left = connectionInfo.HasSide(StrictSide.Left) || selectionSupport.Value.HasLeftInstrument
            ? InstrumentProgrammingStateManagerUtils.GetHiState(connectionInfo.Value(StrictSide.Left),
                sessionOwnsMediumConnection,
                HearingInstrumentProgrammingState.Left,
                isConnectCompleted,
                smartSpeakerModuleEventHandler.Value.DisconnectedSides.Contains(StrictSide.Left))
            : HiProgrammingState.NotPresent;

        // The event and the notification update run only when at least one side changed, so
        // repeated identical reports do not restart or clear the timer.
        if (pr != HearingInstrumentProgrammingState.Right || pl != HearingInstrumentProgrammingState.Left)
        {
            NotifyHearingInstrumentProgrammingStateChanged();
            UpdateHearingInstrumentsStateMessage();
        }
    }

    /// <summary>
    /// Only sets the flag. Its effect shows at the next OnConnectionStatusChanged, when GetHiState
    /// receives it.
    /// </summary>
    public void OnConnectCompleted()
    {
        isConnectCompleted = true;
    }

    /// <summary>
    /// Only sides in an established state are marked Disconnecting. The state-changed event is
    /// published even if neither side qualified. UpdateHearingInstrumentsStateMessage is not
    /// called, so the timer keeps its current state.
    /// </summary>
    public void OnDisconnectingStarted()
    {
        if (IsHearingInstrumentPresentAndConnected(HearingInstrumentProgrammingState.Right))
        {
            HearingInstrumentProgrammingState.Right = HiProgrammingState.Disconnecting;
            InstrumentsProgrammingNotification = InstrumentsProgrammingNotification.Disconnecting;
        }

        if (IsHearingInstrumentPresentAndConnected(HearingInstrumentProgrammingState.Left))
        {
            HearingInstrumentProgrammingState.Left = HiProgrammingState.Disconnecting;
            InstrumentsProgrammingNotification = InstrumentsProgrammingNotification.Disconnecting;
        }

        NotifyHearingInstrumentProgrammingStateChanged();
    }

    /// <summary>
    /// When the connection is OK, every established side (for example Synced or
    /// FittingSystemUpload) is set back to Connected. When it is not OK, nothing changes and
    /// nothing is published.
    /// </summary>
    public void OnRemoteAssistanceIsConnectionOkChangedEvent(RemoteAssistanceIsConnectionOkChangedEvent e)
    {
        if (e.IsConnectionOk && IsHearingInstrumentPresentAndConnected(HearingInstrumentProgrammingState.Left))
        {
            HearingInstrumentProgrammingState.Left = HiProgrammingState.Connected;
        }

        if (e.IsConnectionOk && IsHearingInstrumentPresentAndConnected(HearingInstrumentProgrammingState.Right))
        {
            HearingInstrumentProgrammingState.Right = HiProgrammingState.Connected;
        }

        if (!e.IsConnectionOk)
        {
            return;
        }

        NotifyHearingInstrumentProgrammingStateChanged();
        UpdateHearingInstrumentsStateMessage();
    }

    private void SetConnecting()
    {
        uploadErrorOccured = false;
        isConnectCompleted = false;
    }

    private bool IsAnyHearingInstrumentConnecting()
    {
        return HearingInstrumentProgrammingState.Left == HiProgrammingState.HiConnecting
               || HearingInstrumentProgrammingState.Right == HiProgrammingState.HiConnecting;
    }

    private static bool IsHearingInstrumentPresentAndConnected(HearingInstrumentProgrammingState state)
    {
        return state != HiProgrammingState.NotPresent
               && state != HiProgrammingState.NotConnected
               && state != HiProgrammingState.Disconnecting
               && state != HiProgrammingState.ErrorConnect
               && state != HiProgrammingState.Error;
    }

    /// <summary>
    /// Derives the combined notification. The first matching in-progress state wins, in the order
    /// Connecting, Syncing, Uploading, Disconnecting. If none applies, the result depends on the
    /// current notification, which is how a finished activity becomes Synced, Ready, an error or
    /// None.
    /// </summary>
    private void UpdateHearingInstrumentsStateMessage()
    {
        // Any state that should stop the internal timer needs to be inside this series of if-else tree
        // (Whenever one of the successfull states should be shown, the countdown timer is started, to give
        // the user the chance to read what happen and to later remove the third band)

        //#1 Connecting BEGIN
        // connection to one of the instruments happen
        if (IfAnyHearingInstrumentInStateStopTimerAndSetBothState(HiProgrammingState.HiConnecting, InstrumentsProgrammingNotification.Connecting))
        {
            return;
        }

        // END
        // Finished successfully

        //#2 Syncing  BEGIN
        if (IfAnyHearingInstrumentInStateStopTimerAndSetBothState(HiProgrammingState.Syncing, InstrumentsProgrammingNotification.Syncing))
        {
            return;
        }

        // END
        // Finished successfully
        //
        //#3 Uploading  BEGIN
        if (IfAnyHearingInstrumentInStateStopTimerAndSetBothState(HiProgrammingState.FittingSystemUpload, InstrumentsProgrammingNotification.Uploading))
        {
            return;
        }

        //#4 Disconnecting  BEGIN
        // disconnecting from one of the instruments happen
        if (IfAnyHearingInstrumentInStateStopTimerAndSetBothState(HiProgrammingState.Disconnecting, InstrumentsProgrammingNotification.Disconnecting))
        {
            return;
        }

        // END
        // Finished successfully
        if (InstrumentsProgrammingNotification == InstrumentsProgrammingNotification.Connecting)
        {
            // For example, while Connecting, left ErrorConnect with right Connected gives
            // ConnectionError, and two NotPresent sides give it too. The countdown later turns it
            // into Ready.
            if (HearingInstrumentStateEnumerable().Any(h => h == HiProgrammingState.ErrorConnect) ||
                HearingInstrumentStateEnumerable().All(h => h == HiProgrammingState.NotPresent))
            {
                StartCountdown();
                InstrumentsProgrammingNotification = InstrumentsProgrammingNotification.ConnectionError;
                return;
            }

            // The all-NotPresent case has already returned above, so this filter always leaves at
            // least one side to test.
            if (HearingInstrumentStateEnumerable().Where(h => h != HiProgrammingState.NotPresent).All(h => h == HiProgrammingState.NotConnected))
            {
                ClearTimer();
                InstrumentsProgrammingNotification = InstrumentsProgrammingNotification.None;
                return;
            }

            // Any other outcome, such as left Connected and right NotPresent, counts as a
            // successful connect and shows Synced for the countdown interval.
            StartCountdown();
            InstrumentsProgrammingNotification = InstrumentsProgrammingNotification.Synced;
        }
        else
        {
            // When the notification is not Connecting, errors are checked before the other
            // outcomes and take priority over them.
            if (CheckAndManageIfUploadErrorOccured())
            {
                return;
            }

            // A finished upload shows Ready at once, with no countdown.
            if (InstrumentsProgrammingNotification == InstrumentsProgrammingNotification.Uploading)
            {
                ClearTimer();
                InstrumentsProgrammingNotification = InstrumentsProgrammingNotification.Ready;
            }
            else if (InstrumentsProgrammingNotification == InstrumentsProgrammingNotification.Syncing)
            {
                StartCountdown();
                InstrumentsProgrammingNotification = InstrumentsProgrammingNotification.Synced;
            }
            else if (InstrumentsProgrammingNotification == InstrumentsProgrammingNotification.Ready)
            {
                // Ready stays while any side is still Connected. Otherwise the notification drops
                // to None.
                if (HearingInstrumentStateEnumerable().Any(h => h == HiProgrammingState.Connected))
                {
                    return;
                }
                ClearTimer();
                InstrumentsProgrammingNotification = InstrumentsProgrammingNotification.None;
            }
            else
            {
                ClearTimer();
                InstrumentsProgrammingNotification = InstrumentsProgrammingNotification.None;
            }
        }
    }

    /// <summary>
    /// The first Error on either side after a connect start shows the Error notification once, with
    /// a countdown. Afterwards, for example left Error and right Connected returns false, so the
    /// other outcomes decide.
    /// </summary>
    private bool CheckAndManageIfUploadErrorOccured()
    {
        if (HearingInstrumentStateEnumerable().Any(h => h == HiProgrammingState.Error) && uploadErrorOccured == false)
        {
            uploadErrorOccured = true;
            StartCountdown();
            InstrumentsProgrammingNotification = InstrumentsProgrammingNotification.Error;
            return true;
        }

        // Error should only be taken into account if there is noting going on...
        // all errors or an error and a uninteresting state meenas no sign of action on at least one side
        if (
            HearingInstrumentStateEnumerable().All(h => h == HiProgrammingState.Error)
            ||
            (HearingInstrumentStateEnumerable().Any(h => h == HiProgrammingState.Error)
             &&
             HearingInstrumentStateEnumerable().Any(h => h == HiProgrammingState.NotConnected)
            )
           )
        {
            StartCountdown();
            InstrumentsProgrammingNotification = InstrumentsProgrammingNotification.Error;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Any single side in the given state is enough to show the combined notification and stop the
    /// countdown.
    /// </summary>
    private bool IfAnyHearingInstrumentInStateStopTimerAndSetBothState(HearingInstrumentProgrammingState hearingInstrumentState, InstrumentsProgrammingNotification bothState)
    {
        if (HearingInstrumentStateEnumerable().Any(h => h == hearingInstrumentState))
        {
            ClearTimer();
            InstrumentsProgrammingNotification = bothState;
            return true;
        }

        return false;
    }

    private void StartCountdown()
    {
        timer.Value.StartCountdown(TimerInterval, OnCountdownZero);
    }

    /// <summary>
    /// Only the transient outcomes become Ready when time runs out. Any other notification set in
    /// the meantime is left as it is.
    /// </summary>
    private void OnCountdownZero()
    {
        ClearTimer();

        if (InstrumentsProgrammingNotification is InstrumentsProgrammingNotification.Synced or InstrumentsProgrammingNotification.ConnectionError or InstrumentsProgrammingNotification.Error)
        {
            InstrumentsProgrammingNotification = InstrumentsProgrammingNotification.Ready;
        }
    }

    private void NotifyHearingInstrumentProgrammingStateChanged()
    {
        eventAggregator.Value.Publish(new InstrumentsProgrammingStateChangedEvent());
    }

    /// <summary>
    /// Yields exactly two values, left then right, so the Any and All checks above always cover
    /// both sides.
    /// </summary>
    private IEnumerable<HearingInstrumentProgrammingState> HearingInstrumentStateEnumerable()
    {
        yield return HearingInstrumentProgrammingState.Left;
        yield return HearingInstrumentProgrammingState.Right;
    }

    private void ClearTimer()
    {
        timer.Value.Clear();
    }
}
