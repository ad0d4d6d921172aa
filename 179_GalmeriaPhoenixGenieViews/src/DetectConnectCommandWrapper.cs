/*
 * Tracks whether the instruments of the session that owns the medium connection are connected, and
 * starts detect and connect flows. UI-thread event handlers ignore other sessions, then pass
 * per-side ConnectInfo into UpdateState, which sets Connected (raising
 * InstrumentConnectionStateChanged only on a real change) and clears the connectingInProgress
 * flag. The three connect entry points go through ExecuteConnectCore, which lets one attempt in at
 * a time, picks a medium, and either runs the connect-manager call directly or hands it to the
 * one-window activator. The flag stays at 1 until a status update shows no side Connecting, a
 * communication error or disconnect event arrives, or no medium is found.
 */
using System.Threading;
using System.Threading.Tasks;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.ConnectDetect;
using Galmeria.Phoenix.CommonUI.Support.Entertainment;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.DetectConnectOneWindow;

namespace Galmeria.Phoenix.GenieViews;

/// <summary>
/// This module can connect to hearing aids/transducers via various mediums (Bluetooth, USB...).
/// </summary>
[Export(typeof(IDetectConnectCommandWrapper), typeof(IPhoenixModule), IsSingleton = true)]
public sealed class DetectConnectCommandWrapper : Module, IDetectConnectCommandWrapper, ILoggable
{
  #region Fields

  /// <summary>
  /// Connected sides from the last status change that updated state; null until then, and compared
  /// with each new set to decide whether UpdateState runs.
  /// </summary>
  private StrictSide[]? connectedSides;
  private readonly Lazy<ICommunicationDevicesProvider> communicationDevices;
  private readonly Lazy<IViewController> viewController;
  private readonly Lazy<IRemoteAssistanceManager> remoteAssistanceManager;
  private readonly Lazy<IConnectManager> connectManager;
  private readonly Lazy<IUsageLogger> usageLogger;
  private readonly Lazy<ISelectionSupport> selectionSupport;
  private readonly Lazy<IConditionCatalog> conditionCatalog;
  private readonly Lazy<IEntertainmentViewController> entertainmentViewController;
  private readonly Lazy<IShouldCloseEntertainmentFactory> shouldCloseEntertainmentFactory;
  private readonly Lazy<ITemporarySessionManager> temporarySessionManager;
  private readonly Lazy<ICanRetryConnection> retryConnection;
  private readonly Lazy<IProvideFittingSession> provideFittingSession;
  private readonly Lazy<IDetectConnectOneWindowActivator?> detectConnectOneWindowActivator;
  private bool connected;
  /// <summary>
  /// 0 when idle, 1 once a connect attempt has claimed it; an int so Interlocked can test and set
  /// it atomically in ExecuteConnectCore and reset it elsewhere.
  /// </summary>
  private int connectingInProgress = 0;
  /// <summary>
  /// Set at the start of each connect attempt; the connect lambdas read this field when they run,
  /// not when they are built.
  /// </summary>
  private CommunicationMediumData mediumUsedForConnection;
  private readonly Lazy<ILogging<DetectConnectCommandWrapper>>? logging;
  /// <summary>
  /// Refreshed on every status change for the current session, even when UpdateState is skipped,
  /// and makes CanExecuteConnect return false.
  /// </summary>
  private bool isAnyInstrumentInConnectingOrConnectionLost;
  #endregion

  #region Construction

  /// <summary>
  /// Initializes a new instance of the <see cref="DetectConnectCommandWrapper"/> class.
  /// </summary>
  [ImportingConstructor]
  public DetectConnectCommandWrapper(
    Lazy<ICommunicationDevicesProvider> communicationDevices,
    Lazy<IViewController> viewController,
    Lazy<IRemoteAssistanceManager> remoteAssistanceManager,
    Lazy<IConnectManager> connectManager,
    Lazy<IUsageLogger> usageLogger,
    Lazy<ITemporarySessionManager> temporarySessionManager,
    Lazy<ISelectionSupport> selectionSupport,
    Lazy<IEntertainmentViewController> entertainmentViewController,
    Lazy<ICanRetryConnection> retryConnection,
    Lazy<IProvideFittingSession> provideFittingSession,
    Lazy<IShouldCloseEntertainmentFactory> shouldCloseEntertainmentFactory,
    [Instance("NonBlinkingDetectConnectOneWindowActivator")] Lazy<IDetectConnectOneWindowActivator?> detectConnectOneWindowActivator,
    IModuleSupport moduleSupport,
    [Instance(IsOptional = true)] Lazy<ILogging<DetectConnectCommandWrapper>>? logging = null)
    : base(moduleSupport)
  {
    this.logging = logging;
    // Throws when moduleSupport is null, before its ConditionCatalog is read below.
    ArgumentNullException.ThrowIfNull(moduleSupport);

    this.communicationDevices = communicationDevices;
    this.viewController = viewController;
    this.remoteAssistanceManager = remoteAssistanceManager;
    this.connectManager = connectManager;
    this.usageLogger = usageLogger;
    this.selectionSupport = selectionSupport;
    // The condition catalog comes from module support rather than from a separate import.
    this.conditionCatalog = moduleSupport.ConditionCatalog;
    this.entertainmentViewController = entertainmentViewController;
    this.shouldCloseEntertainmentFactory = shouldCloseEntertainmentFactory;
    this.temporarySessionManager = temporarySessionManager;
    this.retryConnection = retryConnection;
    this.provideFittingSession = provideFittingSession;
    this.detectConnectOneWindowActivator = detectConnectOneWindowActivator;
  }

  #endregion

  #region Events & Delegates

  /// <inheritdoc cref="IDetectConnectCommandWrapper.InstrumentConnectionStateChanged" />
  public event EventHandler<InstrumentConnectionStateChangedEventArgs>? InstrumentConnectionStateChanged;

  #endregion

  #region Public Methods

  #endregion

  #region Protected Methods

  /// <inheritdoc cref="Module.Initialize()"/>
  public override void Initialize()
  {
    // Every handler is marshalled to the UI thread, so Connected and the cached side data are
    // updated there.
    this.SubscribeToEvent<ConnectionStatusChangedEvent>(this.OnConnectStatusChanged, EventThread.UIThread);

    this.SubscribeToEvent<SessionClosedEvent>(this.OnSessionClosed, EventThread.UIThread);

    this.SubscribeToEvent<SelectionChangedEvent>(this.OnInstrumentSelectionChanged, EventThread.UIThread);

    this.SubscribeToEvent<TemporarySessionStartedEvent>(this.OnTemporarySessionStarted, EventThread.UIThread);

    this.SubscribeToEvent<TemporarySessionEndedEvent>(this.OnTemporarySessionEnded, EventThread.UIThread);

    this.SubscribeToEvent<CommunicationErrorEvent>(this.OnCommunicationError, EventThread.UIThread);
    this.SubscribeToEvent<InstrumentsDisconnectedEvent>(this.OnInstrumentsDisconnectedEvent, EventThread.UIThread);
    // True while a connect attempt holds the flag, so UI conditions can follow an attempt until a
    // status update releases it.
    this.conditionCatalog.Value.RegisterCondition("DetectConnectCommandWrapper.ConnectingRequestInProgress", _ => this.connectingInProgress > 0);
  }

  /// <inheritdoc cref="IDetectConnectCommandWrapper.ExecuteDetect" />
  public async void ExecuteDetect()
  {
    // when the user clicked the detect button
    LoggingExtensions.PerformanceAreasLogging?.OnDetectClicked();

    this.LogDebug("ExecuteDetect");

    // Log when "Detect" command invoked
    this.usageLogger.Value.LogCommandDetectInvoked();

    // Detection mode carries no connect action; the activator opens the detect/connect window.
    var initParams = new DetectConnectInitParams(DetectConnectInitMode.Detection, null);
    await this.detectConnectOneWindowActivator.Value!.ActivateAsync(initParams).ConfigureAwait(false);
  }

  /// <inheritdoc cref="IDetectConnectCommandWrapper.ExecuteDisconnect" />
  public void ExecuteDisconnect(string sessionId)
  {
    this.LogDebug("ExecuteDisconnect");

    // When a ConfirmUpload command exists and can execute, it gets the title key, message key and
    // severity, and this method returns without disconnecting.
    if (this.GetCommand("ConfirmUpload") is { } confirmUploadCommand && confirmUploadCommand.CanExecute(null))
    {
      confirmUploadCommand.Execute(("String.Ra.Disconnect.UnuploadedSettingsConfirmationDialog.Title",
        "String.Ra.Disconnect.UnuploadedSettingsConfirmationDialog.Message", Severity.Information));
      return;
    }

    // Disconnects without flushing data; restoreSnapshot keeps its default of false.
    this.DisconnectImpl(sessionId, false);
  }

  #endregion

  #region Event Handling

  /// <summary>
  /// This event handler responds when a new session is closed
  /// </summary>
  private void OnSessionClosed(SessionClosedEvent e)
  {
    // Events for any session other than the one owning the medium connection are ignored.
    if (e.FittingSessionId != this.SessionId)
    {
      return;
    }

    // Passes a newly constructed Sideable; when both sides are null, UpdateState marks the state
    // disconnected and releases the connect flag.
    this.UpdateState(new Sideable<ConnectInfo>());
  }

  /// <summary>
  /// Same as OnTemporarySessionStarted: the connect info is re-read for whichever session owns the
  /// medium now, since that owner may have changed.
  /// </summary>
  private void OnTemporarySessionEnded(TemporarySessionEndedEvent e)
  {
    //When temporary session is started or ended (eg. detection is started/stopped or disconnect is started), we explicitly update the UI state
    //It will update some relevant fields. Some session (different from current) may own the medium. 
    //Then events from the hearing aids are not relevant for current session. And it Looks like that the connection is lost.
    var currentFittingSessionId = this.SessionId;
    var connectedInfo = this.connectManager.Value.GetConnectInfo(currentFittingSessionId);
    this.UpdateState(connectedInfo);
  }

  private void OnTemporarySessionStarted(TemporarySessionStartedEvent e)
  {
    //When temporary session is started or ended (eg. detection is started/stopped or disconnect is started), we explicitly update the UI state
    //It will update some relevant fields. Some session (different from current) may own the medium. 
    //Then events from the hearing aids are not relevant for current session. And it Looks like that the connection is lost.
    var currentFittingSessionId = this.SessionId;
    var connectedInfo = this.connectManager.Value.GetConnectInfo(currentFittingSessionId);
    this.UpdateState(connectedInfo);
  }

  /// <summary>
  /// This event handler responds when a new connection status has been produced
  /// </summary>
  private void OnConnectStatusChanged(ConnectionStatusChangedEvent e)
  {
    // Only status changes for the medium-owning session are considered.
    if (e.FittingSessionId != this.SessionId)
    {
      return;
    }

    this.LogDebug(nameof(OnConnectStatusChanged));

    var info = e.ConnectionInfo;

    // Computed before the change test below, so CanExecuteConnect sees the latest statuses even
    // when state is not updated.
    this.isAnyInstrumentInConnectingOrConnectionLost = info.Any(x => x.ConnectionStatus is InstrumentConnectionStatus.Connecting or InstrumentConnectionStatus.ConnectionLost);

    var newSides = info.GetConnectedSides(this.selectionSupport.Value);

    // State is refreshed when the side set changed, when a connected state drops to no sides, or
    // when a pending attempt failed. Example: flag 1, Connected false, left ConnectionLost, right
    // Disconnected, side set unchanged → WasConnectStartedButFailed is true → UpdateState resets
    // the flag because neither side is Connecting.
    if (newSides.AreSidesArrayNotEqual(this.connectedSides) || (this.Connected && newSides.IsNullOrEmpty()) || this.WasConnectStartedButFailed(info))
    {
      this.LogDebug(nameof(OnConnectStatusChanged) + " - updating connected sides");
      this.connectedSides = newSides;
      this.UpdateState(info);
    }
  }

  /// <summary>
  /// This event handler responds when the selection has changed.
  /// </summary>
  private void OnInstrumentSelectionChanged(SelectionChangedEvent e)
  {
    if (e.FittingSessionId != this.SessionId)
    {
      return;
    }

    this.LogDebug(nameof(OnInstrumentSelectionChanged));
    var info = this.connectManager.Value.GetConnectInfo(e.FittingSessionId);
    this.UpdateState(info);
  }

  private void OnCommunicationError(CommunicationErrorEvent e)
  {
    if (e.FittingSessionId != this.SessionId)
    {
      return;
    }

    this.LogDebug(nameof(this.OnCommunicationError));
    // Raises the state-changed event only if the state was connected; the flag reset lets a new
    // connect attempt start.
    this.Connected = false;
    Interlocked.Exchange(ref this.connectingInProgress, 0);
  }

  /// <summary>
  /// No session filter here; connect info is re-read for the session that owns the medium
  /// connection.
  /// </summary>
  private void OnInstrumentsDisconnectedEvent(InstrumentsDisconnectedEvent e)
  {
    this.LogDebug(nameof(OnInstrumentsDisconnectedEvent));
    this.UpdateState(this.connectManager.Value.GetConnectInfo(this.SessionId));
    Interlocked.Exchange(ref this.connectingInProgress, 0);
  }

  #endregion

  #region Private Methods

  /// <summary>
  /// Updates the current state based on the connection information provided.
  /// </summary>
  /// <param name="connectionInfo">The current connection information.</param>
  /// <remarks>
  /// This method is executed on the UI thread.
  /// </remarks>
  private void UpdateState(Sideable<ConnectInfo> connectionInfo)
  {
    this.LogDebug("UpdateState");
    // With both sides null, nothing is connected, and no attempt can still be pending.
    if (connectionInfo.Left is null && connectionInfo.Right is null)
    {
      // no instruments connected
      this.LogDebug("UpdateState - no instruments");
      this.Connected = false;
      Interlocked.Exchange(ref this.connectingInProgress, 0);
      return;
    }

    // Binaural case: Connected becomes true if either side is Connected and false only if both are
    // ConnectionLost or Disconnected. Otherwise it keeps its value; for example, left Connecting
    // and right Disconnected leaves it unchanged.
    if (connectionInfo.Left is not null && connectionInfo.Right is not null)
    {
      // Update connected status if at least one is connected, or both are lost
      this.LogDebug("UpdateState - binaural");
      var leftConnectionStatus = connectionInfo.Left.ConnectionStatus;
      var rightConnectionStatus = connectionInfo.Right.ConnectionStatus;
      if (leftConnectionStatus == InstrumentConnectionStatus.Connected ||
        rightConnectionStatus == InstrumentConnectionStatus.Connected)
      {
        this.Connected = true;
      }
      else if (IsStatusConnectionLostOrDisconnected(leftConnectionStatus) && IsStatusConnectionLostOrDisconnected(rightConnectionStatus))
      {
        this.Connected = false;
      }

      // The flag is released only when neither side is still Connecting; one Connecting side keeps
      // later attempts blocked.
      if (leftConnectionStatus != InstrumentConnectionStatus.Connecting && rightConnectionStatus != InstrumentConnectionStatus.Connecting)
      {
        // only allow starting another connection if connection is not in progress anymore
        Interlocked.Exchange(ref this.connectingInProgress, 0);
      }
    }
    else
    {
      // single hearing aid
      this.LogDebug("UpdateState - one instrument");
      // Exactly one side is present here; Right is non-null whenever Left is null because the
      // both-null case returned above.
      var status = connectionInfo.Left?.ConnectionStatus ?? connectionInfo.Right!.ConnectionStatus;
      if (status == InstrumentConnectionStatus.Connected)
      {
        this.Connected = true;
      }
      else if (IsStatusConnectionLostOrDisconnected(status))
      {
        this.Connected = false;
      }

      if (status != InstrumentConnectionStatus.Connecting)
      {
        // only allow starting another connection if connection is not in progress anymore
        Interlocked.Exchange(ref this.connectingInProgress, 0);
      }
    }
  }

  /// <summary>
  /// False when already connected or when no attempt is pending. Otherwise true when no sides are
  /// reported or when every reported side is ConnectionLost or Disconnected.
  /// </summary>
  private bool WasConnectStartedButFailed(Sideable<ConnectInfo> connectionInfo)
  {
    if (this.Connected is true || this.connectingInProgress == 0)
    {
      return false;
    }

    if (connectionInfo.Left is null && connectionInfo.Right is null)
    {
      return true;
    }

    if (connectionInfo.Left is not null && connectionInfo.Right is not null)
    {
      return IsStatusConnectionLostOrDisconnected(connectionInfo.Left.ConnectionStatus) && IsStatusConnectionLostOrDisconnected(connectionInfo.Right.ConnectionStatus);
    }

    var status = connectionInfo.Left?.ConnectionStatus ?? connectionInfo.Right!.ConnectionStatus;
    return IsStatusConnectionLostOrDisconnected(status);
  }

  /// <summary>
  /// Only ConnectionLost and Disconnected count; Connecting and Connected do not.
  /// </summary>
  private static bool IsStatusConnectionLostOrDisconnected(InstrumentConnectionStatus status) => status is InstrumentConnectionStatus.ConnectionLost or InstrumentConnectionStatus.Disconnected;

  /// <inheritdoc cref="IDetectConnectCommandWrapper.ExecuteConnect" />
  public async void ExecuteConnect(string? fittingSessionId)
  {
    LoggingExtensions.PerformanceAreasLogging?.OnContinueConnection();
    this.LogDebug(nameof(ExecuteConnect));

    // A null session id falls back to the session owning the medium connection.
    var sessionId = fittingSessionId ?? this.SessionId;
    // Uses the selected device and goes through the UI window in Connect mode.
    await this.ExecuteConnectCore(() => this.connectManager.Value.Connect(sessionId, this.mediumUsedForConnection.Medium, this.mediumUsedForConnection.IsHighSpeed), false, true, false);
  }

  /// <inheritdoc cref="IDetectConnectCommandWrapper.ExecuteConnectToDetectedInstruments(string?)" />
  public async void ExecuteConnectToDetectedInstruments(string? fittingSessionId)
  {
    // Uses the last device and calls the connect manager directly without UI; the id is passed
    // through as given, with no fallback for null. ApplicationCommandsModule's
    // ConnectToDetectedInstruments command calls this with the fitting support's SessionId.
    await this.ExecuteConnectCore(
      () => this.connectManager.Value.ConnectToDetectedInstruments(fittingSessionId, this.mediumUsedForConnection.Medium, this.mediumUsedForConnection.IsHighSpeed), true, false, false);
  }

  /// <inheritdoc cref="IDetectConnectCommandWrapper.ExecuteConnectAfterUpgrade" />
  public async void ExecuteConnectAfterUpgrade(string fittingSessionId)
  {
    // Uses the selected device and opens the UI window in ConnectAfterUpgrade mode.
    await this.ExecuteConnectCore(
      () => this.connectManager.Value.ConnectToSelectedInstruments(fittingSessionId, this.mediumUsedForConnection.Medium, this.mediumUsedForConnection.IsHighSpeed), false, true, true);
  }

  private async Task ExecuteConnectCore(Action connectManagerCall, bool useLastMedium, bool showOnUI, bool isAfterUpgrade)
  {
    // CompareExchange sets the flag to 1 only if it was 0 and returns the old value. A second call
    // while an attempt is pending gets 1 back and only logs a warning.
    if (Interlocked.CompareExchange(ref this.connectingInProgress, 1, 0) == 0)
    {
      // The last device is chosen when useLastMedium is set, otherwise the selected one.
      this.mediumUsedForConnection = useLastMedium ? this.communicationDevices.Value.LastCommunicationDevice : this.communicationDevices.Value.SelectedCommunicationDevice;

      if (this.mediumUsedForConnection is not null)
      {
        // Storing the chosen medium as the last device lets a later ConnectToDetectedInstruments
        // reuse it.
        this.communicationDevices.Value.LastCommunicationDevice = this.mediumUsedForConnection;

        if (showOnUI)
        {
          await this.StartUiConnectionAsync(connectManagerCall, isAfterUpgrade).ConfigureAwait(false);
        }
        else
        {
          // Runs synchronously here; the flag stays at 1 until a status, error or disconnect event
          // clears it.
          connectManagerCall();
        }
      }
      else
      {
        this.LogError("Communication device should not be null");
        // Released so that later connect attempts are not blocked by an attempt that never
        // started.
        Interlocked.Exchange(ref this.connectingInProgress, 0);
      }
    }
    else
    {
      this.LogWarning("Connecting to hearing aids is already started");
    }
  }

  /// <inheritdoc cref="ICommand.CanExecute" />
  public bool IsConnectAvailable() => !this.Connected;

  /// <inheritdoc cref="ICommand.CanExecute" />
  public bool CanExecuteConnect()
  {
    // Stricter than IsConnectAvailable, because it also refuses while any side is Connecting or
    // ConnectionLost.
    return !this.Connected && !this.isAnyInstrumentInConnectingOrConnectionLost;
  }

  /// <summary>
  /// Retrying is delegated entirely to the injected retry service.
  /// </summary>
  public void ExecuteRetry() => this.retryConnection.Value.Retry();

  /// <inheritdoc cref="ICommand.CanExecute" />
  public bool IsDetectAvailable() => !this.Connected;

  /// <inheritdoc cref="ICommand.CanExecute" />
  public bool CanExecuteDetect()
  {
    return !this.Connected;
  }

  /// <inheritdoc cref="ICommand.CanExecute" />
  public bool CanExecuteDisconnect() => this.Connected;

  /// <inheritdoc cref="ICommand.CanExecute" />
  public bool IsDisconnectAvailable() => this.Connected;

  /// <summary>
  /// The connect manager is called with flushData and two fixed flags; the remote-assistance
  /// snapshot is restored only when flushData is false and restoreSnapshot is true.
  /// </summary>
  private void DisconnectImpl(string sessionId, bool flushData, bool restoreSnapshot = false)
  {
    this.connectManager.Value.Disconnect(sessionId, flushData, false, true);

    if (!flushData & restoreSnapshot)
    {
      this.remoteAssistanceManager.Value.RestoreSessionToRemoteAssistanceUploadSnapshot(sessionId);
    }
  }

  private async Task StartUiConnectionAsync(Action connectManagerCall, bool isAfterUpgrade)
  {
    this.LogDebug(nameof(StartUiConnectionAsync));
    // The connect action is handed to the activator with the mode instead of being invoked here.
    var initParams = new DetectConnectInitParams(isAfterUpgrade ? DetectConnectInitMode.ConnectAfterUpgrade : DetectConnectInitMode.Connect, connectManagerCall);
    await this.detectConnectOneWindowActivator.Value!.ActivateAsync(initParams).ConfigureAwait(false);
  }
  #endregion

  #region Properties

  /// <summary>
  /// Change-detecting wrapper: for example, an error followed by a no-instrument update sets false
  /// twice but raises InstrumentConnectionStateChanged once.
  /// </summary>
  private bool Connected
  {
    get => this.connected;
    set
    {
      if (this.connected == value)
      {
        return;
      }

      this.connected = value;

      this.InstrumentConnectionStateChanged?.Invoke(this, new InstrumentConnectionStateChangedEventArgs(value));
    }
  }

  /// <summary>
  /// The session that currently owns the medium connection, which every session filter and
  /// connect-info lookup here uses.
  /// </summary>
  private string SessionId => this.temporarySessionManager.Value.SessionThatOwnsMediumConnection;

  /// <summary>
  /// Null when the optional logger was not supplied, which turns the helpers below into no-ops.
  /// </summary>
  public ILogging? Logging => this.logging?.Value;

  // The LogDebug helpers the calls above and the constructor's comment name (held by no base): messages on the optional logger
  private void LogDebug(string message) => this.Logging?.Debug(message);

  private void LogError(string message) => this.Logging?.Error(message);

  private void LogWarning(string message) => this.Logging?.Warn(message);

  #endregion
}
