/*
 * Turns connection, selection, session, navigation and panel events into a ConnectStatus and a
 * timed message for one side. Most events go through RefreshConnectStatus, which asks the
 * temporary session manager for the session that owns the medium connection and the connect
 * manager for its info; a few events set Status directly. The Status setter runs only on a real
 * change, updating the message and the two flow flags before the value is stored. Three timers
 * work with it: a status timer for the SettingsSaved and ConnectionLost hand-offs, a 100 ms delay
 * before a message appears, and a 3000 ms hide timeout. Initialize creates the message timers and
 * CleanupAfterClosing releases all three.
 */
namespace Galmeria.Phoenix.GenieViews.ConnectStatusIndicator;

using System;
using System.Linq;
using Application.BusinessTierFacade;
using Application.ApplicationCore;
using ApplicationService.LoggingService;
using CommonUI;
using CommonUI.Support;
using Composition;
using GenieCustomControls;
using BusinessLogic.DetectConnectManager;
using SideableExtensions = Galmeria.Phoenix.SideableExtensions; // held by 289 (Galmeria.Phoenix)

/// <summary>
/// Non-singleton export, so each registration gets its own instance; the module registers one for
/// the left side and one for the right.
/// </summary>
[Export(typeof(ConnectStatusIndicatorViewModel), IsSingleton = false)]
public class ConnectStatusIndicatorViewModel : PhoenixViewModelBase, ILoggable
{
    /// <summary>
    /// How long ConnectionLost stays on screen before the status timer moves it to NotConnected.
    /// </summary>
    private const int StatusTimerConnectionLostDisplayTimeout = 1500;
    /// <summary>
    /// How long SettingsSaved stays before the status timer moves it to NotFound.
    /// </summary>
    private const int StatusTimerSettingsSavedDisplayTimeout = 3000;
    /// <summary>
    /// Time a shown message stays visible before MessageTimeoutTimer_Elapsed hides it, unless a
    /// no-timeout message suppressed it.
    /// </summary>
    private const int MessageTimeoutMs = 3000;
    /// <summary>
    /// Delay between setting Message and setting ShowMessage to true.
    /// </summary>
    private const int ShowMessageDelayMs = 100;

    private readonly Lazy<IConnectManager> connectManager;
    private readonly Lazy<ITemporarySessionManager> temporarySessionManager;
    private readonly Lazy<IFittingSupport> fittingSupport;
    private readonly Lazy<ISelectionSupport> selectionSupport;
    private readonly Lazy<INavigationControl> navigationControl;
    private readonly Lazy<IConnectStatusIndicatorTimerFactory> timerFactory;
    /// <summary>
    /// True from a move to Searching until a later NotFound, NotConnected, ConnectionLost,
    /// Disconnected or InUse; it decides whether NotFound, Incompatible and SettingsSaved messages
    /// become visible.
    /// </summary>
    private bool isInitialFlow;
    /// <summary>
    /// Set when disconnecting starts while ConnectionLost is showing; a later NotConnected result
    /// then shows ConnectionLost again for one more timed period instead of switching at once.
    /// </summary>
    private bool isConnectionLostFlow;
    /// <summary>
    /// One-shot flag read by the show-delay handler to skip starting the hide timeout for the next
    /// message.
    /// </summary>
    private bool suppressMessageTimeout;
    private ITimer? statusTimer;
    private ITimer? messageTimeoutTimer;
    private ITimer? showMessageDelayTimer;
    /// <summary>
    /// Last known organizer step, compared with each navigation event to detect entering or leaving
    /// a step that shows the indicator.
    /// </summary>
    private string currentOrganizerStep;

    private readonly Lazy<ILogging<ConnectStatusIndicatorViewModel>>? logging;
    public ILogging? Logging => this.logging?.Value;

    /// <summary>
    /// Passed to ConnectInfoToConnectStatus together with the session manager when a status is
    /// computed.
    /// </summary>
    private readonly TemporarySessionOwner[] friendlyTemporarySessionOwners = [TemporarySessionOwner.CommonOwners.Acoustics];
    private readonly string[] organizerStepsWithTopBar = ["InstrumentStep", "FittingStep", "EndSessionStep"];

    [ImportingConstructor]
    public ConnectStatusIndicatorViewModel(
        Lazy<IConnectManager> connectManager,
        Lazy<ITemporarySessionManager> temporarySessionManager,
        Lazy<IFittingSupport> fittingSupport,
        IViewModelSupport viewModelSupport,
        Lazy<IConnectStatusIndicatorTimerFactory> timerFactory,
        Lazy<ISelectionSupport> selectionSupport,
        Lazy<INavigationControl> navigationControl,
        [Instance(IsOptional = true)] Lazy<ILogging<ConnectStatusIndicatorViewModel>>? logging = null)
        : base(viewModelSupport)
    {
        this.logging = logging;
        this.connectManager = connectManager;
        this.temporarySessionManager = temporarySessionManager;
        this.fittingSupport = fittingSupport;
        this.selectionSupport = selectionSupport;
        isInitialFlow = false;
        this.navigationControl = navigationControl;
        this.timerFactory = timerFactory;

        // Starts as InUse, the same status used when navigating to a step without the top bar;
        // InUse falls to the default message branch, which clears the message.
        Status = ConnectStatus.InUse;
    }

    public StrictSide Side
    {
        get => this.GetBackingValue<StrictSide>();
        set => this.SetBackingValue<StrictSide>(value);
    }

    public ConnectStatus Status
    {
        get => this.GetBackingValue<ConnectStatus>();

        private set
        {
            // Skipping equal values keeps repeated events from restarting the message timers.
            // UpdateMessage sees isInitialFlow before UpdateIsInitialFlow changes it: going from
            // Searching to NotFound shows the NotFound message, and only then is the flag cleared.
            if (value != this.Status)
            {
                UpdateMessage(value);
                UpdateIsInitialFlow(value);
                UpdateIsConnectionLostFlow(value);
                this.SetBackingValue<ConnectStatus>(value);
            }
        }
    }

    public bool ShowMessage
    {
        get => this.GetBackingValue<bool>();

        private set => this.SetBackingValue<bool>(value);
    }

    public string Message
    {
        get => this.GetBackingValue<string>();

        private set => this.SetBackingValue<string>(value);
    }

    private void UpdateMessage(ConnectStatus status)
    {
        switch (status)
        {
            case ConnectStatus.NotConnected:
                // NotConnected is always shown with the normal hide timeout.
                SetMessage(GetStatusString(status), true);
                break;
            case ConnectStatus.ConnectionLost:
                // ConnectionLost stays visible until a later status changes the message.
                SetMessageWithoutTimeout(GetStatusString(status));
                break;
            case ConnectStatus.NotFound:
            case ConnectStatus.Incompatible:
            case ConnectStatus.SettingsSaved:
                // Outside the initial flow the text is stored but kept hidden.
                SetMessage(GetStatusString(status), this.isInitialFlow);
                break;
            default:
                ClearMessage();
                break;
        }
    }

    [LanguageChangeAware]
    private void UpdateMessageLanguage()
    {
        // Rebuilds the text in the new language from the current status; a visible message goes
        // through the show delay again.
        this.UpdateMessage(this.Status);
    }

    public override void Initialize()
    {
        base.Initialize();
        // Sets the baseline step before any NavigationChangedEvent so the first change can be
        // compared.
        this.currentOrganizerStep = this.navigationControl.Value.OrganizerStep;
        InitializeMessageTimeoutTimer();
        InitializeShowMessageDelayTimer();
        // Timers must exist before this first refresh, because a status change may start the
        // show-delay timer.
        RefreshConnectStatus();
    }

    protected override void SubscribeToEvents()
    {
        base.SubscribeToEvents();

        this.SubscribeToEvent<ConnectionStatusChangedEvent>(OnConnectionStatusChanged);
        this.SubscribeToEvent<SelectionChangedEvent>(OnInstrumentSelectionChanged);
        this.SubscribeToEvent<SelectionChangeFailedEvent>(OnInstrumentSelectionChangeFailed);

        this.SubscribeToEvent<SessionClosedEvent>(OnSessionClosed);
        this.SubscribeToEvent<TemporarySessionStartedEvent>(OnTemporarySessionStarted);
        this.SubscribeToEvent<TemporarySessionEndedEvent>(OnTemporarySessionEnded);

        this.SubscribeToEvent<DisconnectingStartedEvent>(OnDisconnectingStarted);

        this.SubscribeToEvent<DropDownPanelStateChangedEvent>(OnDropDownPanelStateChanged);
        this.SubscribeToEvent<NavigationChangedEvent>(OnNavigationChangedEvent);
    }

    protected override void UnsubscribeFromEvents()
    {
        this.UnsubscribeFromEvent<ConnectionStatusChangedEvent>(OnConnectionStatusChanged);
        this.UnsubscribeFromEvent<SelectionChangedEvent>(OnInstrumentSelectionChanged);
        this.UnsubscribeFromEvent<SelectionChangeFailedEvent>(OnInstrumentSelectionChangeFailed);

        this.UnsubscribeFromEvent<SessionClosedEvent>(OnSessionClosed);
        this.UnsubscribeFromEvent<TemporarySessionStartedEvent>(OnTemporarySessionStarted);
        this.UnsubscribeFromEvent<TemporarySessionEndedEvent>(OnTemporarySessionEnded);

        this.UnsubscribeFromEvent<DisconnectingStartedEvent>(OnDisconnectingStarted);

        this.UnsubscribeFromEvent<DropDownPanelStateChangedEvent>(OnDropDownPanelStateChanged);
        this.UnsubscribeFromEvent<NavigationChangedEvent>(OnNavigationChangedEvent);

        base.UnsubscribeFromEvents();
    }

    public override void CleanupAfterClosing()
    {
        this.CleanupMessageTimeoutTimer();
        this.StatusTimerCleanup();
        this.CleanupShowMessageDelayTimer();
        base.CleanupAfterClosing();
    }

    /// <summary>
    /// Sets the connect status to inactive (displays "connect headphones")
    /// in the event that the session matching the provided session ID has ended.
    /// </summary>
    private void OnSessionClosed(SessionClosedEvent e)
    {
        // Only the session currently being fitted counts; closing any other session leaves the
        // status as it is.
        if (e.FittingSessionId == this.fittingSupport.Value.SessionId)
        {
            this.Status = ConnectStatus.NotConnected;
        }
    }

    private void OnTemporarySessionEnded(TemporarySessionEndedEvent e)
    {
        this.RefreshConnectStatus();
    }

    private void OnTemporarySessionStarted(TemporarySessionStartedEvent e)
    {
        this.RefreshConnectStatus();
    }

    private void OnInstrumentSelectionChanged(SelectionChangedEvent e)
    {
        this.RefreshConnectStatus();
    }

    private void OnInstrumentSelectionChangeFailed(SelectionChangeFailedEvent @event)
    {
        this.RefreshConnectStatus();
    }

    private void OnConnectionStatusChanged(ConnectionStatusChangedEvent e)
    {
        // Uses the session id from the event, not the one that owns the medium connection as
        // RefreshConnectStatus does.
        this.UpdateStatus_OnConnectionInfoChange(SideableExtensions.Value(e.ConnectionInfo, this.Side), e.FittingSessionId);
    }

    private void OnDisconnectingStarted(DisconnectingStartedEvent e)
    {
        if (e.FittingSessionId == this.fittingSupport.Value.SessionId)
        {
            // Keeps ConnectionLost on screen for 1500 ms and marks the flow, so that a
            // NotConnected result arriving during the disconnect restarts the timer instead of
            // replacing the text.
            if (this.Status == ConnectStatus.ConnectionLost)
            {
                isConnectionLostFlow = true;
                UpdateStatus_SetStatusTimeTransition(ConnectStatus.ConnectionLost, StatusTimerConnectionLostDisplayTimeout);
            }
            else if (this.Status != ConnectStatus.NotConnected && this.Status != ConnectStatus.InUse)
            {
                this.Status = ConnectStatus.Disconnected;
            }
        }
    }

    private void OnNavigationChangedEvent(NavigationChangedEvent e)
    {
        // if the new organizer step shows the connect status indicator while the current organizer step doesn't, fetch current connect status
        if (!this.organizerStepsWithTopBar.Contains(this.currentOrganizerStep) && this.organizerStepsWithTopBar.Contains(e.OrganizerStep))
        {
            RefreshConnectStatus();
        }
        // if the current organizer step shows the connect status indicator while the new organizer step doesn't, hide current connect status
        else if (this.organizerStepsWithTopBar.Contains(this.currentOrganizerStep) && !this.organizerStepsWithTopBar.Contains(e.OrganizerStep))
        {
            this.Status = ConnectStatus.InUse;
        }
        // Updated after both comparisons, which need the previous step.
        this.currentOrganizerStep = e.OrganizerStep;
    }

    private void OnDropDownPanelStateChanged(DropDownPanelStateChangedEvent e)
    {
        RefreshConnectStatus();
    }

    private void StatusTimerSetup(int timeMs)
    {
        // Dropping an earlier timer means a new transition restarts the countdown rather than
        // running two at once.
        this.statusTimer?.Cleanup();
        this.statusTimer = this.timerFactory.Value.CreateStatusTimer(timeMs);
        this.statusTimer.Elapsed += StatusTimerOnTimeout;
        this.statusTimer.Start();
    }

    private void StatusTimerOnTimeout(object sender, EventArgs e)
    {
        // Cleared first because the timeout handling can call RefreshConnectStatus, which may
        // start a new status timer.
        StatusTimerCleanup();
        UpdateStatus_OnStateTimeout();
    }

    private void StatusTimerCleanup()
    {
        if (this.statusTimer is not null)
        {
            this.statusTimer.Stop();
            this.statusTimer.Cleanup();
            this.statusTimer = null;
        }
    }

    private void InitializeShowMessageDelayTimer()
    {
        this.showMessageDelayTimer = this.timerFactory.Value.CreateShowMessageDelayTimer(ShowMessageDelayMs);
        this.showMessageDelayTimer.Elapsed += ShowMessageDelayTimer_Elapsed;
    }

    private void ShowMessageWithDelay(string message)
    {
        // Hiding before the text changes, then showing after the delay, makes a new message go
        // through a visible false-to-true change of ShowMessage.
        this.ShowMessage = false;
        this.Message = message;
        this.showMessageDelayTimer?.Start();
    }

    private void ShowMessageDelayTimer_Elapsed(object? sender, EventArgs e)
    {
        this.showMessageDelayTimer?.Stop();
        this.ShowMessage = true;
        // The flag is consumed here, so it affects only the message whose delay just ran out.
        if (this.suppressMessageTimeout)
        {
            this.suppressMessageTimeout = false;
        }
        else
        {
            this.messageTimeoutTimer?.Start();
        }
    }

    private void CleanupShowMessageDelayTimer()
    {
        if (this.showMessageDelayTimer is not null)
        {
            this.showMessageDelayTimer.Elapsed -= ShowMessageDelayTimer_Elapsed;
            this.showMessageDelayTimer.Stop();
            this.showMessageDelayTimer.Cleanup();
        }
    }

    private void InitializeMessageTimeoutTimer()
    {
        this.messageTimeoutTimer = this.timerFactory.Value.CreateMessageTimeoutTimer(MessageTimeoutMs);
        this.messageTimeoutTimer.Elapsed += MessageTimeoutTimer_Elapsed;
    }

    private void CleanupMessageTimeoutTimer()
    {
        if (this.messageTimeoutTimer is not null)
        {
            this.messageTimeoutTimer.Elapsed -= MessageTimeoutTimer_Elapsed;
            this.messageTimeoutTimer.Stop();
            this.messageTimeoutTimer.Cleanup();
        }
    }

    private void MessageTimeoutTimer_Elapsed(object? sender, EventArgs e)
    {
        this.messageTimeoutTimer?.Stop();
        this.ShowMessage = false;
    }

    private void RefreshConnectStatus()
    {
        using var perfor = this.Log().CreatePerformanceSensor("RefreshConnectionStatusIndicator");
        // An empty or null id means no session owns the connection, and the status is left
        // unchanged.
        string sessionOwningMediumConnection = this.temporarySessionManager.Value.SessionThatOwnsMediumConnection;

        if (!string.IsNullOrEmpty(sessionOwningMediumConnection))
        {
            var connectInfo = this.connectManager.Value.GetConnectInfo(sessionOwningMediumConnection);

            // update state according to current connection info
            UpdateStatus_OnConnectionInfoChange(SideableExtensions.Value(connectInfo, this.Side), sessionOwningMediumConnection);
        }
    }

    private void UpdateStatus_OnConnectionInfoChange(ConnectInfo connectInfo, string sessionId)
    {
        bool hasInstrument = this.selectionSupport.Value.HasInstrument(this.Side);
        // The current Status is passed in, so the computed status can depend on what is shown now.
        ConnectStatus newStatus = connectInfo.ConnectInfoToConnectStatus(sessionId, this.friendlyTemporarySessionOwners, this.temporarySessionManager, this.Status);
        if (!hasInstrument)
        {
            // Without an instrument on this side the indicator goes to InUse, which clears any
            // message.
            newStatus = ConnectStatus.InUse;
        }

        // when the connection is interrupted during a settings save, the "settings saved" status lasts 3 seconds before displaying "Reconnect Headphones"
        bool status_ConnectionLost_DurringSaving = (newStatus == ConnectStatus.ConnectionLost && (this.Status == ConnectStatus.InUse || this.Status == ConnectStatus.NotConnected));

        if (newStatus == ConnectStatus.SettingsSaved)
        {
            //In Situ AUD Return need more time to display the message "settings saved"
            UpdateStatus_SetStatusTimeTransition(newStatus, StatusTimerSettingsSavedDisplayTimeout);
        }
        else if (newStatus == ConnectStatus.NotConnected && isConnectionLostFlow)
        {
            isConnectionLostFlow = false;
            // Status is usually still ConnectionLost here, so the setter does nothing and only the
            // 1500 ms timer is restarted.
            UpdateStatus_SetStatusTimeTransition(ConnectStatus.ConnectionLost, StatusTimerConnectionLostDisplayTimeout);
        }
        else if (!status_ConnectionLost_DurringSaving)
        {
            this.Status = newStatus;
        }
    }

    private void UpdateStatus_SetStatusTimeTransition(ConnectStatus newStatus, int timeMs)
    {
        // Status is set before the timer starts, so the timeout handler reads the status chosen
        // here.
        this.Status = newStatus;
        StatusTimerSetup(timeMs);
    }

    private void UpdateStatus_OnStateTimeout()
    {
        // Any other status at timeout (changed by an event in the meantime) is left alone.
        switch (this.Status)
        {
            case ConnectStatus.ConnectionLost: // from saving-lost to lost
                // Setting NotConnected before the refresh means the next computation starts from
                // NotConnected.
                this.Status = ConnectStatus.NotConnected;
                RefreshConnectStatus();
                break;
            case ConnectStatus.SettingsSaved:
                this.Status = ConnectStatus.NotFound;
                RefreshConnectStatus();
                break;
        }
    }

    private void SetMessage(string message, bool show = true)
    {
        if (show)
        {
            ShowMessageWithDelay(message);
        }
        else
        {
            // Stops any running timeout, since the text is swapped while hidden and no hide is
            // needed.
            this.messageTimeoutTimer?.Stop();
            this.ShowMessage = false;
            this.Message = message;
        }
    }

    private void SetMessageWithoutTimeout(string message)
    {
        // Set before ShowMessageWithDelay so the delay handler sees it when it fires.
        this.suppressMessageTimeout = true;

        ShowMessageWithDelay(message);

        // Stops a timeout left running by the previous message, which would otherwise hide this
        // one.
        this.messageTimeoutTimer?.Stop();
    }

    private void ClearMessage()
    {
        this.Message = string.Empty;
        this.ShowMessage = false;
        this.suppressMessageTimeout = false;
        this.messageTimeoutTimer?.Stop();
    }

    private string GetStatusString(ConnectStatus status) =>
        this.GetLocalizedString($"String.ConnectIndicator.Message.{status}");

    private void UpdateIsConnectionLostFlow(ConnectStatus status)
    {
        // The flag survives only ConnectionLost, NotConnected and Disconnected; any other status
        // ends the lost-connection flow.
        if (status != ConnectStatus.ConnectionLost && status != ConnectStatus.NotConnected && status != ConnectStatus.Disconnected)
        {
            isConnectionLostFlow = false;
        }
    }

    private void UpdateIsInitialFlow(ConnectStatus status)
    {
        if (status == ConnectStatus.Searching)
        {
            isInitialFlow = true;
        }
        else if (isInitialFlow)
        {
            if (status == ConnectStatus.NotFound || status == ConnectStatus.NotConnected ||
                    status == ConnectStatus.ConnectionLost || status == ConnectStatus.Disconnected || status == ConnectStatus.InUse)
            {
                isInitialFlow = false;
            }
        }
    }
}
