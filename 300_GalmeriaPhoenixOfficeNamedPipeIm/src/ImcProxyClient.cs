/*
 * Client end of a named-pipe bridge: it connects to a pipe, then runs the read loop and heartbeat
 * loop that NamedPipeCommunication provides, and dispatches each incoming command. Commands that
 * have an entry in outOfReadLoopHandlers (IMC command execution and stop) are queued to an
 * ActionBlock, so their calls into the IMC server callbacks don't hold up the read loop.
 * Heartbeats, callbacks and kill requests are handled inline. ServerReady and DataReady send
 * notifications the other way and block until they are acknowledged. Start must run before
 * commands arrive or Dispose is called, because it creates the stream, the cancellation source and
 * the queue.
 */
using Himsa.IMC2.DataDefinitions;
using Himsa.Noah.IMC;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Galmeria.Phoenix.Office.NamedPipeImcProxy.Dto;
using Galmeria.Phoenix.Office.NoahProxy.Exceptions;

namespace Galmeria.Phoenix.Office.NamedPipeImcProxy
{
    public class ImcProxyClient : MarshalByRefObject, IIMCClient, IDisposable
    {
        /// <summary>
        /// The task's result is sent back to the peer as the reply; a faulted task is sent back as
        /// an exception response.
        /// </summary>
        protected delegate Task<object> CommandHandler(CommandDto command);
        /// <summary>
        /// Maps the full name of every enum type in the assembly of TMeasurementCalibrationMode to
        /// its Type, so enum values that arrive as plain numbers can be rebuilt with their original
        /// type.
        /// </summary>
        private readonly Dictionary<string, Type> himsaEnumsMapper;
        /// <summary>
        /// ProcessResponse checks this map before its switch, so a command type listed here never
        /// reaches the switch.
        /// </summary>
        private readonly Dictionary<CommandType, CommandHandler> outOfReadLoopHandlers;
        private readonly NamedPipeCommunication npc;
        /// <summary>
        /// Also bounds how long Dispose waits for the command queue to drain.
        /// </summary>
        private readonly TimeSpan timeoutForProxyConnectionSetupAndDisposal;
        private readonly ILogger logger;
        private NamedPipeClientStream stream;
        /// <summary>
        /// Set by ServerReady. The execute handler needs it to be set, while the stop handler
        /// tolerates null.
        /// </summary>
        private IIMCServerEx serverCallbacks;
        private CancellationTokenSource readLoopCancellation;
        /// <summary>
        /// Created by Start and bound to readLoopCancellation's token, so StopProxy also cancels
        /// it.
        /// </summary>
        private ActionBlock<CommandDto> processOutOfReadLoopCommands;

        /// <summary>
        /// Set by Start to the first of four tasks to finish: read loop, heartbeat loop, the
        /// response queue's completion, or this command queue's completion. It is null before
        /// Start.
        /// </summary>
        public Task Running { get; private set; }

        public ImcProxyClient(ILogger logger, TimeSpan timeoutForProxyConnectionSetupAndDisposal, TimeSpan heartbeat)
        {
            himsaEnumsMapper = typeof(TMeasurementCalibrationMode).Assembly.GetTypes().Where(t => t.IsEnum).ToDictionary(t => t.FullName);
            this.timeoutForProxyConnectionSetupAndDisposal = timeoutForProxyConnectionSetupAndDisposal;
            this.logger = logger;
            npc = new NamedPipeCommunication(logger, timeoutForProxyConnectionSetupAndDisposal, heartbeat);
            outOfReadLoopHandlers = new Dictionary<CommandType, CommandHandler>
            {
                [CommandType.ImcExecuteCommand] = (CommandDto command) =>
                {
                    try
                    {
                        var inputDto = command.Arguments["imcInput"] as ImcInputDto;
                        // A payload that arrives as a JObject, or as null, is replaced by a new
                        // empty object; any other value is passed through unchanged.
                        object data = (inputDto.PvData is JObject || inputDto.PvData == null)? new() : inputDto.PvData;
                        if (inputDto.IsPvDataEnum)
                        {
                            // Newtonsoft reads JSON integers as long, so the boxed value is
                            // unboxed as long and then narrowed. Unboxing straight to int would
                            // throw InvalidCastException. For example, a boxed 2L becomes 2 and is
                            // then turned into the named enum type.
                            int enumValue = (int)(long)data;
                            // An unknown type name throws KeyNotFoundException, which the catch
                            // below turns into an exception response to the peer.
                            data = Enum.ToObject(himsaEnumsMapper[inputDto.OriginalPvDataType], enumValue);
                        }
                        int result = inputDto.Result;
                        // The server may change both ref values; the changed values are what go
                        // back in ImcOutputDto.
                        serverCallbacks.CommandEx(inputDto.CommandId, inputDto.Info, ref data, ref result);
                        return Task.FromResult<object>(new ImcOutputDto { PvData = data, Result = result });
                    }
                    catch (Exception ex)
                    {
                        // Returning a faulted task instead of throwing lets
                        // ProcessCommandOutOfReadLoop's await see the error and reply with an
                        // exception response.
                        return Task.FromException<object>(ex);
                    }
                },
                [CommandType.StopImcServer] = (CommandDto command) =>
                {
                    try
                    {
                        // A stop that arrives before ServerReady does nothing and still replies
                        // with null.
                        serverCallbacks?.Stop();
                        return Task.FromResult((object)null);
                    }
                    catch (Exception ex)
                    {
                        return Task.FromException<object>(ex);
                    }
                }
            };
        }

        /// <summary>
        /// Lets subclasses add handled command types. Dictionary.Add throws ArgumentException for a
        /// type that is already present, so the two built-in handlers can't be replaced this way.
        /// </summary>
        protected void AddOutOfReadLoopHandler(CommandType commandType, CommandHandler commandHandler)
        {
            outOfReadLoopHandlers.Add(commandType, commandHandler);
        }
        #region Methods called by the client

        public void ServerReady(ref object imcServer)
        {
            // Stored before the readiness notification goes out, so an execute command the peer
            // sends right after it finds the callbacks set. The cast throws InvalidCastException
            // for an object that isn't IIMCServerEx.
            this.serverCallbacks = (IIMCServerEx)imcServer;
            // Wait blocks until the peer acknowledges; a failed call surfaces as
            // AggregateException.
            CallThatReturnsVoid(new CommandDto { Command = CommandType.ImcServerReady, Data = null }).Wait();
        }

        public void DataReady(object data)
        {
            CallThatReturnsVoid(new CommandDto { Command = CommandType.ImcDataReady, Data = data }).Wait();
        }

        #endregion

        /// <summary>
        /// Called by the read loop for each incoming command; StopLoop ends the loop and
        /// ContinueRunning keeps it reading.
        /// </summary>
        public Task<ProcessDataResult> ProcessResponse(CommandDto command)
        {
            logger.LogDebug($"Processing {command}");
            if (this.outOfReadLoopHandlers.ContainsKey(command.Command))
            {
                // Only queued here; the reply is sent later by ProcessCommandOutOfReadLoop, so a
                // slow handler doesn't delay heartbeat replies or other messages.
                this.processOutOfReadLoopCommands.Post(command);
                logger.LogDebug($"Command {command.Id} posted to separate queue");
                return Task.FromResult(ProcessDataResult.ContinueRunning);
            }

            try
            {
                switch (command.Command)
                {
                    case CommandType.KillNoahProxy:
                        // Cancels the shared token, which also ends the heartbeat loop and the
                        // command queue.
                        StopProxy();
                        return Task.FromResult(ProcessDataResult.StopLoop);
                    case CommandType.HeartBeat:
                        // A heartbeat is acknowledged with a null payload under the same Id.
                        npc.Respond(null, command.Id);
                        break;
                    case CommandType.Callback:
                        npc.CallbackReceived(command);
                        break;
                    default:
                        // Reaches the catch below, which reports it to the peer and stops the
                        // loop.
                        throw new NoahProxy.Exceptions.CommunicationWithNoahProxyFailedException($"Client received message {command} that it didn't expect");
                }
            }
            catch (Exception ex)
            {
                logger.Log(LogLevel.Error, ex.Message + ". " + ex.StackTrace);
                // Any failure is reported to the peer as an exception response tied to this
                // command before the read loop stops.
                npc.OneWayCall(CommandDto.CreateExceptionResponse(command, ex));
                return Task.FromResult(ProcessDataResult.StopLoop);
            }
            logger.LogDebug($"Finished processing: {command}");
            return Task.FromResult(ProcessDataResult.ContinueRunning);
        }

        /// <summary>
        /// Run by the ActionBlock, one command at a time by default. A handler failure is answered
        /// with an exception response and the block carries on. A failure while sending that answer
        /// or the normal reply escapes the inner try, is logged and rethrown, and faults the block.
        /// </summary>
        private async Task ProcessCommandOutOfReadLoop(CommandDto command)
        {
            try
            {
                object result = null;
                try
                {
                    logger.LogDebug($"ProcessOutOfReadLoopCommand: processing {command.Id}");
                    result = await this.outOfReadLoopHandlers[command.Command](command);
                    logger.LogDebug($"ProcessOutOfReadLoopCommand: processed {command.Id}");
                } catch (Exception ex)
                {
                    logger.LogError("ProcessOutOfReadLoopCommand: Exception: " + ex.Message + ", " + ex.StackTrace);
                    npc.OneWayCall(CommandDto.CreateExceptionResponse(command, ex));
                    return;
                }
                npc.Respond(result, command.Id);

            } catch (Exception ex)
            {
                logger.LogError("ProcessOutOfReadLoopCommand: Communication exception: " + ex.Message + ", " + ex.StackTrace);
                // Faulting the block completes its Completion, which in turn completes Running.
                throw;
            }
        }

        #region Communication
        /// <summary>
        /// The order matters: the cancellation source and the queue must exist before the read loop
        /// starts, since ProcessResponse posts to the queue as soon as commands arrive.
        /// </summary>
        public void Start(string pipeName)
        {
            stream = npc.StartClientStream(pipeName);
            readLoopCancellation = new CancellationTokenSource();
            this.processOutOfReadLoopCommands = new ActionBlock<CommandDto>(ProcessCommandOutOfReadLoop, new ExecutionDataflowBlockOptions()
            {
                CancellationToken = readLoopCancellation.Token
            });
            var readLoopTask = npc.RunReadLoop<CommandDto>(stream, ProcessResponse, logger, readLoopCancellation.Token);
            // A missed heartbeat calls StopProxy, which cancels every loop sharing this token.
            var heartbeatTask = npc.RunHeartBeatLoop(logger, _ => StopProxy(), readLoopCancellation.Token);
            this.Running = Task.WhenAny(readLoopTask, heartbeatTask, npc.ResponsesQueue.Completion, this.processOutOfReadLoopCommands.Completion);
        }

        /// <summary>
        /// Throws NullReferenceException if Start has not run, because readLoopCancellation is only
        /// created there.
        /// </summary>
        protected virtual void StopProxy()
        {
            readLoopCancellation.Cancel();
            logger.Log(LogLevel.Information, "Stop NoahProxy");
        }

        #endregion

        #region IDisposable Support
        private bool disposedValue;

        /// <summary>
        /// Completing the queue lets commands already queued finish, up to the timeout, before the
        /// token is cancelled and the pipe closed. Wait returns false on timeout, and teardown goes
        /// on anyway. A cancelled queue throws AggregateException wrapping a cancellation, which is
        /// ignored. Any other AggregateException propagates after the finally block has cleaned up,
        /// leaving disposedValue false.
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
                        this.processOutOfReadLoopCommands.Completion.Wait(timeoutForProxyConnectionSetupAndDisposal);
                    } catch (AggregateException ex) when (ex.InnerException is OperationCanceledException)
                    {
                        // OperationCanceledException is expected when cancelling the operations. we can ignore it.
                    }
                    finally
                    {
                        readLoopCancellation.Cancel();
                        npc.Dispose();
                        stream.Dispose();
                    }
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Exposes the underlying void call to subclasses.
        /// </summary>
        protected Task CallThatReturnsVoid(CommandDto command)
        {
            return npc.CallThatReturnsVoid(command);
        }
    }
}
