/*
 * Server end of the same bridge: it creates the pipe server, then runs the read loop and an
 * optional heartbeat loop. As IIMCServerEx, it forwards calls from the IMC client (CommandEx,
 * Stop) over the pipe and waits for their results. Incoming ImcServerReady and ImcDataReady
 * commands run on an ActionBlock that calls the IIMCClient given to SetImcClient, and each is
 * answered once its handler returns. A failed heartbeat sets a flag and cancels pending calls
 * under heartbeatSyncObject. The call helpers test that flag under the same lock, so any later
 * call faults at once with HeartbeatFailedException.
 */
using Himsa.Noah.IMC;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Galmeria.Phoenix.Office.NamedPipeImcProxy.Dto;
using Galmeria.Phoenix.Office.NoahProxy.Exceptions;

namespace Galmeria.Phoenix.Office.NamedPipeImcProxy
{
    public class ImcProxyServer : IIMCServerEx, IIMCServer, IDisposable
    {
        private readonly ILogger logger;
        /// <summary>
        /// Handlers are synchronous; ProcessCommandOutOfReadLoop sends the null reply after they
        /// return.
        /// </summary>
        private delegate void CommandHandler(CommandDto command);
        /// <summary>
        /// ProcessResponse checks membership here first, so these types never reach its switch.
        /// </summary>
        private readonly Dictionary<CommandType, CommandHandler> outOfReadLoopHandlers;
        private ActionBlock<CommandDto> processOutOfReadLoopCommands;
        private IIMCClient noahClient;
        private NamedPipeServerStream stream;
        protected NamedPipeCommunication npc;
        private CancellationTokenSource readLoopCancellation;
        /// <summary>
        /// Written under heartbeatSyncObject; once it is set, nothing shown here clears it.
        /// </summary>
        volatile private bool heartbeatFailed;
        /// <summary>
        /// Shared by HeartBeatFailedReaction and both call helpers. A call is therefore either
        /// rejected, or already handed to npc before CancelAllPendingCalls runs, and never sent in
        /// between.
        /// </summary>
        private readonly object heartbeatSyncObject = new();
        private bool disposedValue;
        protected TimeSpan TimeoutForProxyConnectionSetupAndDisposal { get; }
        /// <summary>
        /// Passed to NamedPipeCommunication as the heartbeat interval.
        /// </summary>
        protected TimeSpan HeartbeatPulse {  get; }
        public ImcProxyServer(ILogger imcLog, TimeSpan timeoutForProxyConnectionSetupAndDisposal, TimeSpan heartbeatPulse)
        {
            this.logger = imcLog;
            this.TimeoutForProxyConnectionSetupAndDisposal = timeoutForProxyConnectionSetupAndDisposal;
            this.HeartbeatPulse = heartbeatPulse;
            npc = new NamedPipeCommunication(imcLog, timeoutForProxyConnectionSetupAndDisposal, heartbeatPulse);
            outOfReadLoopHandlers = new()
            {
                [CommandType.ImcDataReady] = (CommandDto command) =>
                {
                    // Throws NullReferenceException if SetImcClient has not been called; the queue
                    // catches it, and the peer gets no reply.
                    this.noahClient.DataReady(command.Data);
                },
                [CommandType.ImcServerReady] = (CommandDto Command) =>
                {
                    // A ref argument needs a variable, so this server is passed through a local;
                    // the client receives this object as its server.
                    object tmpThis = this;
                    this.noahClient.ServerReady(ref tmpThis);
                },
            };
        }

        /// <summary>
        /// Unlike the client, this method catches nothing. The exception from the default case
        /// propagates to the read loop that called it.
        /// </summary>
        public virtual Task<ProcessDataResult> ProcessResponse(CommandDto command)
        {
            logger.LogDebug($"Processing {command}");
            if (this.outOfReadLoopHandlers.ContainsKey(command.Command))
            {
                this.processOutOfReadLoopCommands.Post(command);
                logger.LogDebug($"Command {command.Id} posted to separate queue");
                return Task.FromResult(ProcessDataResult.ContinueRunning);
            }

            switch (command.Command)
            {
                case CommandType.HeartBeat:
                    npc.Respond(null, command.Id);
                    break;
                case CommandType.Exception:
                    string type = command.Arguments["ExceptionType"] as string;
                    // Exceptions whose reported type is a socket or remoting exception are treated
                    // as a transport failure, not as a failure of the remote call. A non-string
                    // value gives null and takes the second branch.
                    if (type == "System.Net.Sockets.SocketException" || 
                        type == "System.Runtime.Remoting.RemotingException") 
                    { 
                        npc.CommunicationFailed(command); 
                    } else
                    {
                        npc.ExceptionReceived(command);
                    }
                    break;
                case CommandType.Callback:
                    npc.CallbackReceived(command);
                    break;
                default:
                    throw new CommunicationWithNoahProxyFailedException($"Server received message {command} that it didn't expect");
            }
            return Task.FromResult(ProcessDataResult.ContinueRunning);
        }

        /// <summary>
        /// Unlike the client, this start does not keep the loop tasks; heartbeats are off unless
        /// requested.
        /// </summary>
        public virtual void Start(string pipeName, bool useHeartBeat = false)
        {
            stream = npc.StartServer(pipeName);
            readLoopCancellation = new CancellationTokenSource();
            this.processOutOfReadLoopCommands = new ActionBlock<CommandDto>(ProcessCommandOutOfReadLoop, new ExecutionDataflowBlockOptions()
            {
                CancellationToken = readLoopCancellation.Token
            });
            npc.RunReadLoop<CommandDto>(stream, ProcessResponse, logger, readLoopCancellation.Token, ReadLoopException);
            if (useHeartBeat)
            {
                npc.RunHeartBeatLoop(
                    log: logger,
                    noBeatReaction: HeartBeatFailedReaction,
                    ct: readLoopCancellation.Token);
            }
        }

        /// <summary>
        /// Sends the kill command only while the pipe is connected, and returns true either way.
        /// The client reacts by cancelling its loops. Any error, including one raised before Start,
        /// is wrapped in CommunicationWithNoahProxyFailedException.
        /// </summary>
        public Task<bool> Disconnect()
        {
            try
            {
                if (stream.IsConnected)
                {
                    npc.OneWayCall(new CommandDto() { Command = CommandType.KillNoahProxy });
                }

                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                throw new CommunicationWithNoahProxyFailedException("Error occurred while trying to disconnect with Noah Proxy", ex);
            }
        }

        /// <summary>
        /// A hook for subclasses, passed to RunReadLoop; it does nothing by default.
        /// </summary>
        protected virtual void ReadLoopException(Exception ex)
        {

        }

        #region Methods called by the server
        private void ProcessCommandOutOfReadLoop(CommandDto command)
        {
            try
            {
                logger.LogDebug($"ProcessOutOfReadLoopCommand: processing {command.Id}");
                this.outOfReadLoopHandlers[command.Command](command);
                // The response goes out only after the handler returns. A handler exception is
                // logged and the block keeps processing commands posted after it.
                npc.Respond(null, command.Id);
                logger.LogDebug($"ProcessOutOfReadLoopCommand: processed {command.Id}");
            }
            catch (Exception ex)
            {
                logger.LogError("ProcessOutOfReadLoopCommand: Communication exception: " + ex.Message + ", " + ex.StackTrace);
                // The peer receives no reply for a command whose handler failed.
                return;
            }
        }

        /// <summary>
        /// Called by the heartbeat loop when a pulse is missed; it runs under the same lock as the
        /// call helpers.
        /// </summary>
        private void HeartBeatFailedReaction(Exception ex)
        {
            lock (heartbeatSyncObject)
            {
                LogHeartBeatFailed(ex);
                heartbeatFailed = true;
                npc.CancelAllPendingCalls();
            }
        }

        /// <summary>
        /// Virtual so subclasses can change how the failure is logged.
        /// </summary>
        protected virtual void LogHeartBeatFailed(Exception ex)
        {
            logger.LogError($"Heartbeat pulse from sever failed.");
        }
        #endregion

        #region Methods called by the client
        /// <summary>
        /// Returns 0 and null data without contacting the client.
        /// </summary>
        public int Command(int commandID, int info, out object data)
        {
            data = null;
            return 0;
        }

        /// <summary>
        /// Records whether data is an enum, and its full type name, so the client can rebuild it.
        /// For example, an enum value with underlying number 2 goes out as a number with
        /// IsPvDataEnum true and is turned back into that enum type on the other side. The call
        /// blocks through Result, so failures, including a HeartbeatFailedException, surface as
        /// AggregateException.
        /// </summary>
        public void CommandEx(int commandID, int info, ref object data, ref int result)
        {
            Type dataType = data?.GetType();
            var t = new ImcInputDto
            {
                CommandId = commandID,
                Info = info,
                PvData = data,
                IsPvDataEnum = dataType?.IsEnum ?? false,
                OriginalPvDataType = dataType?.FullName,
                Result = result,
            };
            var response = ClientCallThatReturnsObject<ImcOutputDto>( new CommandDto()
            {
                Command = CommandType.ImcExecuteCommand,
                Arguments = { ["imcInput"] = t }
            }).Result;
            // Uses the same rule as the client: a JObject or null payload becomes a new empty
            // object.
            data = (response.PvData is JObject || response.PvData == null) ? new() : response.PvData;
            result = response.Result;
        }

        /// <summary>
        /// Client may send command to itself to stop. In that case the method calling this method has to run in new thread
        /// </summary>
        public void Stop()
        {
            // noahProxy call the blocking interface Stop from Himsa Noah, and that interface tries to kill noahProxy 
            try
            {
                // The wait blocks the caller until the client's stop handler has replied.
                ClientCallThatReturnsVoid(CommandType.StopImcServer).Wait();
            } catch (AggregateException ex)
            {
                if (ex.InnerException != null)
                {
                    // Unwraps the AggregateException from Wait, so callers see the underlying
                    // exception itself.
                    throw ex.InnerException;
                }
                // An AggregateException without an inner exception is rethrown unchanged.
                throw;
            }
        }
        #endregion

        #region IPC methods

        /// <summary>
        /// Builds a CommandDto from a command type and its arguments, then delegates to the
        /// overload below.
        /// </summary>
        protected Task<T> ClientCallThatReturnsObject<T>(CommandType CommandType, Dictionary<string, object> arguments = null, bool noTimeout = false)
        {
            var method = new CommandDto()
            {
                Command = CommandType,
                Arguments = arguments
            };
            return ClientCallThatReturnsObject<T>(method);
        }

        /// <summary>
        /// Checking the flag and dispatching the call happen under one lock, so a heartbeat failure
        /// can't slip in between them.
        /// </summary>
        protected Task<T> ClientCallThatReturnsObject<T>(CommandDto method)
        {
            lock (heartbeatSyncObject)
            {
                if (heartbeatFailed)
                {
                    return Task.FromException<T>(new HeartbeatFailedException("The communictaion with Client is broken."));
                }
                return npc.CallThatReturnsObject<T>(method);
            }
        }

        protected Task ClientCallThatReturnsVoid(CommandType CommandType, Dictionary<string, object> arguments = null, bool noTimeout = false)
        {
            var method = new CommandDto()
            {
                Command = CommandType,
                Arguments = arguments
            };
            return ClientCallThatReturnsVoid(method);
        }


        /// <summary>
        /// The same flag check and dispatch under the lock as the object-returning call, for calls
        /// with no result.
        /// </summary>
        protected Task ClientCallThatReturnsVoid(CommandDto method)
        {
            lock (heartbeatSyncObject)
            {
                if (heartbeatFailed)
                {
                    return Task.FromException(new HeartbeatFailedException("The communictaion with Client is broken."));
                }
                return npc.CallThatReturnsVoid(method);
            }
        }

        #endregion

        /// <summary>
        /// Completing the queue first lets queued readiness commands finish, up to the timeout,
        /// before the token is cancelled. A cancelled queue is ignored and any other queue failure
        /// is only logged, so the pipe is still torn down. The stream is null-checked.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    this.processOutOfReadLoopCommands.Complete();
                    try
                    {
                        this.processOutOfReadLoopCommands.Completion.Wait(this.TimeoutForProxyConnectionSetupAndDisposal);
                    }
                    catch (AggregateException ex) when (ex.InnerException is OperationCanceledException)
                    {
                        // OperationCanceledException is expected when cancelling the operations. we can ignore it.
                    }
                    catch (AggregateException ex)
                    {
                        logger.LogError("Dispose: out-of-read-loop queue failed: " + ex.InnerException?.Message);
                    }
                    readLoopCancellation.Cancel();
                    npc.Dispose();
                    stream?.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Must be set before ImcServerReady or ImcDataReady arrive, since both handlers call it.
        /// </summary>
        public void SetImcClient(IIMCClient imcClient)
        {
            this.noahClient = imcClient;
        }
    }
}
