using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews;

/// <summary>
/// Module providing commands which are associated with the File menu, but not necessarily with the ApplicationCommands created in managed code.
/// The property MenuAndToolBar uses ApplicationCommands implemented in managed code. It is easier to add
/// commands to menu if they are coming from a single class, therefore for those special cases
/// we make a ApplicationCommandsModule.
/// </summary>
[Export(typeof(IPhoenixModule), IsSingleton = true)]
public class ApplicationCommandsModule : ApplicationCommandsModuleBase
{
  #region Fields

  private readonly Lazy<ISessionManager> sessionManager;
  private readonly Lazy<IFittingSupport> fittingSupport;
  private readonly Lazy<IProgramManager> programManager;
  private readonly Lazy<IDetectConnectCommandWrapper> detectConnectCommandWrapper;
  private readonly Lazy<ITemporarySessionManager> temporarySessionManager;
  private readonly Lazy<ILogging<ApplicationCommandsModule>>? logging;
  private bool performAutoDetect;
  #endregion

  #region Construction

  /// <summary>
  /// Initializes a new instance of the ApplicationCommandsModule class.
  /// </summary>
  [ImportingConstructor]
  public ApplicationCommandsModule(
    Lazy<ISupportFile> supportFile,
    Lazy<IProgramManager> programManager,
    Lazy<IDetectConnectCommandWrapper> detectConnectCommandWrapper,
    Lazy<IPreferenceManager> preferenceManager,
    Lazy<ITemporarySessionManager> temporarySessionManager,
    IModuleSupport moduleSupport,
    Lazy<ISessionManager> sessionManager,
    Lazy<IFittingSupport> fittingSupport,
    IShowDialogService showDialogService,
    Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
    [Instance(IsOptional = true)] Lazy<ILogging<ApplicationCommandsModule>>? logging = null)
    : base(supportFile, preferenceManager, moduleSupport, showDialogService, remoteAssistanceStatus)
  {
    this.programManager = programManager;
    this.detectConnectCommandWrapper = detectConnectCommandWrapper;
    this.temporarySessionManager = temporarySessionManager;
    this.sessionManager = sessionManager;
    this.fittingSupport = fittingSupport;
    this.logging = logging;
  }
  #endregion

  #region Events & Delegates

  #endregion

  #region Public Methods

  #endregion

  #region Protected Methods

  /// <inheritdoc cref="Module.Initialize()"/>
  public override void Initialize()
  {
    base.Initialize();

    IPhoenixCommand<object> resetExecuteAutoDetectOnce =
      new PhoenixCommand(
      action: args => this.ResetExecuteAutoDetectOnce(),
      canExecute: args => true)
    { Id = "ResetExecuteAutoDetectOnce" };
    this.RegisterCommand(resetExecuteAutoDetectOnce);

    base.RegisterCondition("CanExecuteAutoConnect", args => this.CanExecuteAutoConnectCondition());

    // Auto-detect stays off until the ResetExecuteAutoDetectOnce command arms it, so registering
    // the commands alone never triggers a connection attempt.
    this.performAutoDetect = false;
    //Wrapper for connect, that takes SessionID as an argument
    IPhoenixCommand<object> connectToDetectedInstruments =
      new PhoenixCommand(
      action: args => this.detectConnectCommandWrapper.Value.ExecuteConnectToDetectedInstruments(this.fittingSupport.Value.SessionId),
      canExecute: args => true)
    { Id = "ConnectToDetectedInstruments" };
    this.RegisterCommand(connectToDetectedInstruments);


    IPhoenixCommand<object> switchToP1 = new PhoenixCommand(this.ExecuteSwitchToP1, args => true) { Id = "SwitchToP1" };
    this.RegisterCommand(switchToP1);
  }

  /// <summary>
  /// Execute AutoDetect command, given that ExecuteAutoDetectOnce is set to true.
  /// </summary>
  protected override void ExecuteAutoDetect()
  {
    // The flag makes this a one-shot action: each arming allows at most one detect or connect
    // attempt, and every path below that gets past this check clears it again.
    if (!this.performAutoDetect)
    {
      return;
    }

    //When there is no preference path set at this stage, we return without trying to connect
    if (!this.GetPreferencePath())
    {
      // The flag is cleared here as well, so a missing preference path uses up the armed attempt
      // instead of leaving it pending for a later call.
      this.performAutoDetect = false;
      return;
    }

    // Connect is preferred over Detect; detection is only started when connecting is not possible,
    // and when neither command exists or can execute, only a warning is logged.
    if (this.GetCommand("MenuAndToolBar.Connect")?.CanExecute(null) == true)
    {
      this.detectConnectCommandWrapper.Value.ExecuteConnect(this.fittingSupport.Value.SessionId);
    }
    else if (this.GetCommand("MenuAndToolBar.Detect")?.CanExecute(null) == true)
    {
      this.detectConnectCommandWrapper.Value.ExecuteDetect();
    }
    else
    {
      this.logging?.Value?.Warn("StartAutoDetect command has been triggered when it's not possible to start either detection or connection.");
    }

    // Cleared after either call returns; the wrapper methods are async void, so the connection may
    // still be running at this point.
    this.performAutoDetect = false;
  }

  /// <inheritdoc cref="ApplicationCommandsModuleBase.CanExecuteAutoDetectCommand()"/>
  protected override bool CanExecuteAutoDetectCommand()
  {
    // Besides the base rule, auto-detect is offered only while armed and only for a follow-up
    // session that already has fitting data.
    if (!base.CanExecuteAutoDetectCommand() || !this.performAutoDetect)
    {
      return false;
    }

    SessionSummary sessionInfo = this.sessionManager.Value.GetSessionSummary(this.fittingSupport.Value.SessionId);
    return sessionInfo.HasFittingData && sessionInfo.IsFollowUp;
  }
  #endregion

  #region Event Handling

  #endregion

  #region Private Methods

  private void ResetExecuteAutoDetectOnce()
  {
    this.performAutoDetect = true;
  }
  /// <summary>
  /// Can execute condition for AutoConnect
  /// </summary>
  private bool CanExecuteAutoConnectCondition()
  {
    // The condition mirrors ExecuteAutoDetect: it needs the armed flag, a connectable state, a
    // preference path and no blocking remote assistance.
    return this.performAutoDetect && this.detectConnectCommandWrapper.Value.CanExecuteConnect() && this.GetPreferencePath() && !this.remoteAssistanceStatus.Value.IsBlockingExecution;
  }

  /// <summary>
  /// Method to execute Switch to P1
  /// </summary>
  /// <param name="args">Arguments</param>
  private void ExecuteSwitchToP1(object args)
  {
    // The active program is read and set on the session that owns the medium connection, which can
    // differ from the fitting session shown.
    string sessionThatOwnsMediumConnection = this.temporarySessionManager.Value.SessionThatOwnsMediumConnection;

    ProgramSlot activeProgram = this.programManager.Value.GetActiveProgram(sessionThatOwnsMediumConnection);
    // SetActiveProgram is only called when P1 is not already active, so a repeated command sends
    // nothing.
    if (activeProgram != ProgramSlot.P1)
    {
      this.programManager.Value.SetActiveProgram(sessionThatOwnsMediumConnection, ProgramSlot.P1);
    }
  }
  #endregion
}
