/*
 * Implements IModuleApi on top of a named-pipe proxy server. Connect launches a separate proxy
 * console process beside this assembly, opens the pipe under a name built from that process's file
 * name, and then registers the module with Noah. Most other API methods build a CommandDto from a
 * CommandType and named arguments, send it through the base class's client calls, and wrap the
 * DTOs that come back in ActionWrapper, SessionWrapper or ConvertedActionWrapper. Those wrappers
 * share the inherited npc connection for follow-up calls. Incoming NoahEvent commands go through a
 * one-at-a-time queue that raises EventReceived and answers each command. Dispose drains that
 * queue before disconnecting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.Office.NamedPipeImcProxy;
using Galmeria.Phoenix.Office.NamedPipeImcProxy.Dto;

namespace Galmeria.Phoenix.ModuleApi.NoahProxy;

using Himsa.Noah.IMC;

using Microsoft.Extensions.Logging;

internal sealed class ModuleApiWrapper : ImcProxyServer, IModuleApi
{
    /// <summary>
    /// Either the caller-supplied callback or NotifyEventReceived. When a callback is supplied,
    /// EventReceived is not raised by this class.
    /// </summary>
    private readonly Action<NoahNotificationEventArgs> notifyEventReceived;
    /// <summary>
    /// TPL Dataflow ActionBlock with default options, which runs one handler at a time in posting
    /// order.
    /// </summary>
    private ActionBlock<CommandDto> noahNotificationEventQueue;
    private ILoggingConfigurationProvider loggingConfigurationProvider;
    /// <summary>
    /// Limit used by CreateAction when shortening descriptions.
    /// </summary>
    private const int ACTION_DESCRIPTION_LENGTH = 64;
    private readonly IApplicationUsageLogging applicationUsageLogging;
    private readonly INoahCommandLineArgumentsProvider noahCommandLineArgumentsProvider;

    public ModuleApiWrapper(ILogger logger, ILoggingConfigurationProvider loggingConfigurationProvider, IApplicationUsageLogging applicationUsageLogging, TimeSpan timeoutForProxyConnectionSetupAndDisposal,
        TimeSpan heartbeatPulse, INoahCommandLineArgumentsProvider noahCommandLineArgumentsProvider, Action<NoahNotificationEventArgs> notifyEventReceived = null)
        : base(logger, timeoutForProxyConnectionSetupAndDisposal, heartbeatPulse)
    {
        // With no callback given, events are routed to NotifyEventReceived, which raises
        // EventReceived.
        notifyEventReceived ??= this.NotifyEventReceived;
        this.loggingConfigurationProvider = loggingConfigurationProvider;
        this.notifyEventReceived = notifyEventReceived;
        this.applicationUsageLogging = applicationUsageLogging;
        this.noahCommandLineArgumentsProvider = noahCommandLineArgumentsProvider;

        // The queue is created here, before any connection exists, so it is ready for events that
        // arrive as soon as the pipe starts.
        this.noahNotificationEventQueue = new ActionBlock<global::Galmeria.Phoenix.Office.NamedPipeImcProxy.Dto.CommandDto>(this.ProcessNoahEvent);
    }

    /// <summary>
    /// Always reports ContinueRunning, whether the command was queued or passed to the base handler.
    /// </summary>
    public override Task<ProcessDataResult> ProcessResponse(CommandDto command)
    {
        if (command.Command == CommandType.NoahEvent)
        {
            //Note: The queue ensures that all events are processed in the order they were received
            //      This is important because... if we had a fast moving event (A ==> B) and a Phoenix module subscribes to it,
            //      we must ensure that Phoenix receives the event in the order they were fired in Noah (A then B).
            //      After subscribing, Noah will continue to receive further events from Phoenix, and forward them to Phoenix Office.
            //      However, this may happen BEFORE the subscription is actually finished.
            //      If Phoenix Office gets notified before the subscription is finished, Phoenix may receive further event notifications (B) before event notification (A)
            this.noahNotificationEventQueue.Post(command);
        }
        else
        {
            // Any command that is not a Noah event, such as a reply to a client call, goes to the
            // base class's handling.
            base.ProcessResponse(command);
        }

        return Task.FromResult(ProcessDataResult.ContinueRunning);
    }

    /// <summary>
    /// Runs on the queue's single worker. A slow subscriber therefore delays every later event and
    /// the responses the proxy is waiting for.
    /// </summary>
    private void ProcessNoahEvent(CommandDto command)
    {
        // The event details are expected in command.Data as a NoahNotificationEventArgsDto and are
        // copied field by field into the public event args.
        var data = command.Data as NoahNotificationEventArgsDto;

        // see ModuleApi.NoahProxy.ModuleApiWrapper.ProcessResponse for description of ENQUEUE_NOAH_EVENT
        this.notifyEventReceived(new NoahNotificationEventArgs(data.NotificationType, data.ActionId, data.SessionId, data.ModuleId, data.ManufacturerId, data.ICallbackHandlerRequest));

        // we must always respond in the corresponding query, so that Phoenix Office gets to know when the query has been processed.
        this.npc.Respond(null, command.Id);
    }

    /// <summary>
    /// Does not call the base implementation, so a read-loop failure is reported only to usage
    /// logging here.
    /// </summary>
    protected override void ReadLoopException(Exception ex)
    {
        this.applicationUsageLogging.TrackSuspiciousException(SuspiciousApplicationBehaviourCategory.NamedPipe, SuspiciousApplicationBehaviourUseCase.PhoenixNoahProxyCommunication, ex);
    }

    protected override void LogHeartBeatFailed(Exception ex)
    {
        // The base logging runs first, and then the same exception is recorded as suspicious
        // named-pipe behaviour.
        base.LogHeartBeatFailed(ex);
        this.applicationUsageLogging.TrackSuspiciousException(SuspiciousApplicationBehaviourCategory.NamedPipe, SuspiciousApplicationBehaviourUseCase.PhoenixNoahProxyCommunication, ex);
    }

    #region IDisposable Support

    private bool disposedValue;

    /// <summary>
    /// The disposedValue flag makes the queue drain and the Disconnect run once. base.Dispose is
    /// called on every call.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (!this.disposedValue)
        {
            if (disposing)
            {
                // try to trigger to clean up manually as this may prevent the host from terminating properly
                if (!this.noahNotificationEventQueue.Completion.IsCompleted)
                {
                    //ensure that the timeout does not exceed integer value;
                    var totalMilliseconds = Convert.ToInt32(TimeoutForProxyConnectionSetupAndDisposal.TotalMilliseconds);
                    // Complete stops new posts, and Wait then lets queued events finish and send
                    // their responses while the pipe is still connected. With a 10-second timeout,
                    // it waits at most 10000 ms. If the wait times out, disposal carries on
                    // anyway.
                    this.noahNotificationEventQueue.Complete();
                    this.noahNotificationEventQueue.Completion.Wait(totalMilliseconds); //wait for remaining events to be processed.
                }

                // Disconnect runs only after the queue has drained or the wait has timed out, so
                // late event responses still have a pipe to use.
                Disconnect();
            }

            this.disposedValue = true;
        }

        base.Dispose(disposing);
    }
    #endregion

    /// <summary>
    /// Connect must come first, because it starts the proxy process and the pipe that every other
    /// call sends through.
    /// </summary>
    public async Task<ModuleConnectionResult> Connect(int moduleId)
    {
        this.InitializeNamedPipeProxyConnection();
        return await this.ConnectToNoah(moduleId);
    }

    /// <summary>
    /// The proxy executable is expected in a NoahProxy folder next to this assembly. The variable
    /// named parentProcessId holds the app domain's friendly name.
    /// </summary>
    private void InitializeNamedPipeProxyConnection()
    {
        // crash the proxy when Phoenix crashes
        var parentProcessId = AppDomain.CurrentDomain.FriendlyName;

        // get Noah proxy path
        var path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(ModuleApiWrapper).Assembly.Location), "NoahProxy", "Phoenix.NoahProxy.Console.exe");

        // derive pipe name from proxy path
        var sourceName = System.IO.Path.GetFileNameWithoutExtension(path) + "." + parentProcessId;

        // start proxy process
        ProxyAppController.Start(sourceName, this.loggingConfigurationProvider.Log4NetConfigurationPath,
            Convert.ToInt32(TimeoutForProxyConnectionSetupAndDisposal.TotalSeconds), Convert.ToInt32(HeartbeatPulse.TotalSeconds), path);

        // The pipe name is the proxy file name, a dot, and the friendly name. For example, a
        // friendly name of Host.exe gives Phoenix.NoahProxy.Console.Host.exe. The timeout and
        // heartbeat are passed to the proxy as whole seconds.
        this.Start(sourceName, true);
    }

    public async Task<ModuleConnectionResult> ConnectToNoah(int moduleId)
    {
        var connect = new CommandDto { Command = CommandType.Connect };
        connect.Arguments.Add("moduleId", moduleId);
        await this.ClientCallThatReturnsVoid(connect);
        // After the Connect command completes, Connected is the only result this method returns.
        return ModuleConnectionResult.Connected;
    }

    public async Task<int> SaveAction(INewAction action)
    {
        var saveAction = new CommandDto { Command = CommandType.SaveAction };
        saveAction.Arguments.Add("action", action);
        // The proxy answers with a long id, which is narrowed to int for the interface.
        return (int)await this.ClientCallThatReturnsObject<long>(saveAction);
    }

    public async Task<IAction> GetAction(int actionId)
    {
        var getAction = new CommandDto { Command = CommandType.GetAction };
        getAction.Arguments.Add("actionId", actionId);
        // The returned action is wrapped with the shared npc, so its getters can make further
        // calls by Id.
        return new ActionWrapper(await this.ClientCallThatReturnsObject<ActionDto>(getAction), this.npc);
    }

    public async Task<IReadOnlyList<IAction>> GetActions()
    {
        var getActions = new CommandDto { Command = CommandType.GetActions };
        return (await this.ClientCallThatReturnsObject<IReadOnlyList<ActionDto>>(getActions)).Select(a => (IAction)new ActionWrapper(a, this.npc)).ToList();
    }

    public async Task<IPatient> GetCurrentPatient() => await this.ClientCallThatReturnsObject<IPatient>(CommandType.GetCurrentPatient);

    public async Task<ISession> GetCurrentSession()
    {
        var sessionDto = await this.ClientCallThatReturnsObject<SessionDto>(CommandType.GetCurrentSession);
        // A null reply yields a null session rather than an empty wrapper.
        ISession session = (sessionDto is null) ? null : new SessionWrapper(sessionDto, this.npc);

        return session;
    }

    public async Task<IUser> GetCurrentUser() => await this.ClientCallThatReturnsObject<IUser>(CommandType.GetCurrentUser);

    public async Task<ILaunchInfo> GetLaunchInfo()
    {
        // The GetLaunchInfo command is sent first. The returned wrapper asks for the launch action
        // only when its own GetAction is called, using the same connection.
        await this.ClientCallThatReturnsVoid(CommandType.GetLaunchInfo);
        return new LaunchInfoWrapper(this.npc, this.noahCommandLineArgumentsProvider);
    }

    public async Task<IReadOnlyList<IModule>> GetModules() => await this.ClientCallThatReturnsObject<IReadOnlyList<IModule>>(CommandType.GetModules);

    public async Task<INoahProperties> GetNoahProperties() => await this.ClientCallThatReturnsObject<INoahProperties>(CommandType.GetNoahProperties);

    public async Task<IReadOnlyList<ISession>> GetSessions()
    {
        // Each session DTO is wrapped with the shared npc and added in the order received.
        var sessionDtos = await this.ClientCallThatReturnsObject<IEnumerable<SessionDto>>(CommandType.GetSessions);
        var noahSessions = new List<ISession>();
        foreach (var sessionDto in sessionDtos)
        {
            var session = new SessionWrapper(sessionDto, this.npc);
            noahSessions.Add(session);
        }

        return noahSessions;
    }

    public async Task<byte[]> GetUserSetupData()
    {
        return await this.ClientCallThatReturnsObject<byte[]>(CommandType.GetUserSetupData);
    }

    public async Task SetUserSetupData(byte[] setupData)
    {
        var setUserSetupData = new CommandDto { Command = CommandType.SetUserSetupData };
        setUserSetupData.Arguments.Add("setupData", setupData);
        await this.ClientCallThatReturnsVoid(setUserSetupData);
    }

    public async Task<SetPatientByInfoResult> SetPatientByInfo(int[] patientInfo)
    {
        var setPatientByInfo = new CommandDto { Command = CommandType.SetPatientByInfo };
        setPatientByInfo.Arguments.Add("patientInfo", patientInfo);
        return await this.ClientCallThatReturnsObject<SetPatientByInfoResult>(setPatientByInfo);
    }

    public Task<bool> LaunchIMC(IModule imcModule, object clientCallbackObject)
    {
        // clientCallbackObject must implement IIMCClient; otherwise the cast throws before any
        // command is sent.
        var imc = new IMCServerCallbacks((IIMCClient)clientCallbackObject);
        var launchIMC = new CommandDto { Command = CommandType.LaunchIMCModule };
        launchIMC.Arguments.Add("module", ModuleDto.ToDto(imcModule)); //only public members will be set

        // Reading Result blocks until the proxy answers, so the method returns an already
        // completed task.
        var imcModuleIsMarkedToStillBeAlive = this.ClientCallThatReturnsObject<bool>(launchIMC).Result;
        if (imcModuleIsMarkedToStillBeAlive)
        {
            // The callbacks are registered with the base server only when the proxy reports the
            // module as still alive.
            this.SetImcClient(imc);
        }

        return Task.FromResult(imcModuleIsMarkedToStillBeAlive);
    }

    public async Task CloseIMC(IModule imcModule)
    {
        var launchIMC = new CommandDto { Command = CommandType.CloseIMC };
        // Only the module's public members are carried over by ModuleDto.ToDto.
        launchIMC.Arguments.Add("module", ModuleDto.ToDto(imcModule)); //only public members will be set
        await this.ClientCallThatReturnsVoid(launchIMC);
    }

    public async Task AcceptToDisconnectCallBack(bool accepted)
    {
        var args = new CommandDto { Command = CommandType.AcceptToDisconnectCallBack };
        // Forwards the host's decision under the argument name accepted.
        args.Arguments.Add("accepted", accepted);
        await this.ClientCallThatReturnsVoid(args);
    }

    public async Task CanSwitchPatientCallBack(bool accepted)
    {
        var args = new CommandDto { Command = CommandType.CanSwitchPatientCallBack };
        args.Arguments.Add("accepted", accepted);
        await this.ClientCallThatReturnsVoid(args);
    }

    public event System.EventHandler<NoahNotificationEventArgs> EventReceived;

    /// <summary>
    /// Builds the action locally without contacting the proxy; it is sent only when passed to
    /// SaveAction. ActionGroup takes creationDate. The data type code comes from actionType, and
    /// both formats are narrowed to short.
    /// </summary>
    public INewAction CreateAction(short actionType, string description, System.DateTime creationDate, byte[] publicData, int publicFormat, byte[] privateData, int privateFormat, bool isHidden = false)
    {
        var neu = new NewActionDto
        {
            ActionGroup = creationDate,
            Hidden = false,
            DataType = new DataTypeDto { Code = actionType, Format = (short)publicFormat, FormatExt = (short)privateFormat }
        };
        neu.PrivateData = privateData;
        neu.PublicData = publicData;
        // Null or short descriptions pass through unchanged. Longer ones are cut with a range
        // slice.
        neu.Description = description is not null && description.Length > ACTION_DESCRIPTION_LENGTH ? description[0..63] : description;
        // A new action starts with no referenced actions.
        neu.ReferencedActions = Array.Empty<int>();
        // The earlier Hidden = false in the initializer is overwritten here by isHidden.
        neu.Hidden = isHidden;
        return neu;
    }

    public async Task<IAction> ConvertAction(IAction action, short convertToFormat)
    {
        var convert = new CommandDto { Command = CommandType.ConvertAction };
        convert.Arguments.Add("actionId", action.Id);
        convert.Arguments.Add("convertToFormat", convertToFormat);
        // The converted bytes arrive in the reply, so the resulting wrapper answers its data
        // getters from memory.
        return new ConvertedActionWrapper(await this.ClientCallThatReturnsObject<ConvertedActionDto>(convert), this.npc);
    }

    private void NotifyEventReceived(NoahNotificationEventArgs args)
    {
        this.EventReceived?.Invoke(this, args);
    }

    /// <summary>
    /// Explicit interface implementation that routes IModuleApi.Disconnect to the base server's
    /// Disconnect.
    /// </summary>
    Task<bool> IModuleApi.Disconnect() => base.Disconnect();
}
