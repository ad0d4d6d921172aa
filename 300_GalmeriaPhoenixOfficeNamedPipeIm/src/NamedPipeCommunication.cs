using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Galmeria.Phoenix.Office.NoahProxy.Exceptions;
using Microsoft.Extensions.Logging;
using Polly;
using Polly.Retry;
using Galmeria.Phoenix.Office.NamedPipeImcProxy.Dto;
using Galmeria.Phoenix.Office.NamedPipeImcProxy.Serialization;
using Galmeria.Phoenix.Office.NamedPipeImcProxy.TaskCompletionSource;

namespace Galmeria.Phoenix.Office.NamedPipeImcProxy
{
    /// <summary>
    /// Wraps one end of a named pipe with request/response correlation: each outgoing command is
    /// keyed by its Id, and the reply is matched back via RespondingTo.
    /// </summary>
    public class NamedPipeCommunication : IDisposable
    {
        private const int StartRetryCount = 3;
        private const int HeaderSize = 4;
        private const int ReadBufferSize = 65536;

        private readonly TimeSpan timeoutForProxyConnectionSetupAndDisposal;
        private readonly TimeSpan heartBeatPulse;
        /// <summary>
        /// Pending calls keyed by command Id; an entry is removed exactly when its callback,
        /// exception or failure arrives, or when all calls are cancelled.
        /// </summary>
        private ConcurrentDictionary<int, TcsWrapper> taskCompletionSource = new ConcurrentDictionary<int, TcsWrapper>();

        private StreamObjectWriter objectWriter;

        /// <summary>
        /// Proxellerator log
        /// </summary>
        private ILogger noahLog;

        /// <summary>
        /// Queue to hold responses that simple response has to be provided to caller side - so it is not blocking the readloop
        /// </summary>
        public ActionBlock<CommandDto> ResponsesQueue { get; private set; }

        public NamedPipeCommunication(ILogger noahLog, TimeSpan timeoutForProxyConnectionSetupAndDisposal,
            TimeSpan heartbeatPulse)
        {
            this.noahLog = noahLog;
            this.timeoutForProxyConnectionSetupAndDisposal = timeoutForProxyConnectionSetupAndDisposal;
            this.heartBeatPulse = heartbeatPulse;
            // Posting responses to this block serialises writes from responders onto one consumer,
            // so the read loop never waits on a pipe write.
            ResponsesQueue = new ActionBlock<CommandDto>(OneWayCall);
        }

        public NamedPipeServerStream StartServer(string pipeName)
        {
            // Retries IOException and TimeoutException up to three times with 300, 600 and 900 ms
            // waits; any other exception fails at once.
            return CreateStartRetryPolicy().Execute(() =>
            {
                try
                {
                    // Only one instance is allowed, so a retry can only bind once the previous
                    // server handle is gone.
#if NETFRAMEWORK
                    // .NET Framework has no PipeOptions.CurrentUserOnly.
                    var server = new NamedPipeServerStream(pipeName, PipeDirection.InOut,
                        1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
#else
                    var server = new NamedPipeServerStream(pipeName, PipeDirection.InOut,
                        1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous | PipeOptions.CurrentUserOnly);
#endif

                    // The writer is bound before the client connects; every call path writes
                    // through it, so a retry replaces it with the new server's writer.
                    objectWriter = new StreamObjectWriter(server);
                    noahLog.LogDebug("StartServer: Waiting for connections: " + pipeName);
                    // Wait returns false on timeout without throwing, so the IsConnected check
                    // below is what turns a timeout into a retryable exception.
                    server.WaitForConnectionAsync().Wait(timeoutForProxyConnectionSetupAndDisposal);
                    noahLog.LogDebug("StartServer: Client connected");
                    if (!server.IsConnected)
                    {
                        objectWriter.Dispose();
                        server.Dispose();
                        throw new TimeoutException($"Timeout waiting for connection to {pipeName}");
                    }

                    return server;
                }
                catch (Exception x)
                {
                    noahLog.LogError($"{nameof(StartServer)}: {x.Message}, {x.StackTrace}");
                    throw;
                }
            });
        }


        public NamedPipeClientStream StartClientStream(string pipeName)
        {
            return CreateStartRetryPolicy().Execute(() =>
            {
                try
                {
#if NETFRAMEWORK
                    var clientStream = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut,
                        PipeOptions.Asynchronous, System.Security.Principal.TokenImpersonationLevel.None);
#else
                    var clientStream = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut,
                        PipeOptions.Asynchronous | PipeOptions.CurrentUserOnly, System.Security.Principal.TokenImpersonationLevel.None);
#endif
                    noahLog.LogDebug($"StartClientStream: Connecting to Server: " + pipeName);
                    // Connect takes an int of milliseconds; the default of 60 seconds gives 60000,
                    // and the cast would overflow for spans above about 24 days.
                    clientStream.Connect((int)timeoutForProxyConnectionSetupAndDisposal.TotalMilliseconds);
                    noahLog.Log(LogLevel.Information, "Connection established");
                    objectWriter = new StreamObjectWriter(clientStream);
                    return clientStream;
                }
                catch (Exception x)
                {
                    noahLog.LogError($"{nameof(StartClientStream)}: {x.Message}, {x.StackTrace}");
                    throw;
                }
            });
        }

        /// <summary>
        /// Completes the response queue first so already posted responses are written before the
        /// writer underneath them is disposed.
        /// </summary>
        public void Dispose()
        {
            ResponsesQueue.Complete();
            try
            {
                ResponsesQueue.Completion.Wait(timeoutForProxyConnectionSetupAndDisposal);
            }
            catch (IOException)
            {
            }
            catch (AggregateException e) when (e.InnerException is IOException)
            {
            }

            objectWriter?.Dispose();
        }

        public void CancelAllPendingCalls()
        {
            // Enumerating a ConcurrentDictionary while removing from it is allowed; entries added
            // during the loop may or may not be visited.
            foreach (var pair in taskCompletionSource)
            {
                pair.Value.SetException(new HeartbeatFailedException("All pending calls have been cancelled."));
                taskCompletionSource.TryRemove(pair.Key, out var _);
            }
        }

        /// <summary>
        /// The completion source is registered before the command is sent, so a reply arriving
        /// immediately still finds its entry.
        /// </summary>
        public async Task<T> CallThatReturnsObject<T>(CommandDto command)
        {
            TypedTcsWrapper<T> ctx;
            try
            {
                ctx = CreateTcsForCommand<T>(command);
                taskCompletionSource.TryAdd(command.Id, ctx);
                OneWayCall(command);
                return await ctx.Task;
            }
            catch (Exception e) when (e is HeartbeatFailedException || e is TimeoutException || e is ProxiedCallFailedException)
            {
                noahLog.LogError($"CallThatReturnsObject. Command: {command}. Exception: {e.Message} {e.StackTrace}");
                throw;
            }
            catch (Exception e)
            {
                noahLog.LogError($"CallThatReturnsObject. Command: {command}. Exception: {e.Message} {e.StackTrace}");
                throw;
            }
        }

        private TypedTcsWrapper<T> CreateTcsForCommand<T>(CommandDto command)
        {
            switch (command.Command)
            {
                case CommandType.HeartBeat:
                    // The heartbeat reply may take five pulses; with the default 6 s pulse that is
                    // 30 s.
                    return new TypedTcsWrapperWithTimeout<T>(TimeSpan.FromSeconds(heartBeatPulse.TotalSeconds*5));
                case CommandType.StopImcServer:
                    return new TypedTcsWrapperWithTimeout<T>(
                        TimeSpan.FromSeconds(GetStopImcServerTimeoutFromConfiguration()));
                default:
                    // Other commands have no timeout of their own and wait until answered or
                    // cancelled.
                    return new TypedTcsWrapper<T>();
            }
        }

        public Task CallThatReturnsVoid(CommandDto command)
        {
            return CallThatReturnsObject<object>(command);
        }

        public void CallbackReceived(CommandDto command)
        {
            noahLog.LogDebug($"{nameof(CallbackReceived)}: {command}");
            // TryRemove ensures a reply completes its call only once; a late or duplicate reply
            // just gets logged.
            if (taskCompletionSource.TryRemove(command.RespondingTo, out var ctx))
            {
                ctx.SetResult(command.Data);
            }
            else
            {
                noahLog.Log(LogLevel.Error,
                    $"{AppDomain.CurrentDomain.FriendlyName} Missing taskCompletionSource for {command.RespondingTo}");
            }
        }

        public virtual void OneWayCall(CommandDto command)
        {
            noahLog.LogDebug($"{nameof(OneWayCall)}: {command}");
            objectWriter.SerializeToStream(command);
        }

        public void Respond(object returnData, int initialCommandId)
        {
            ResponsesQueue.Post(new CommandDto { Command = CommandType.Callback, Data = returnData, RespondingTo = initialCommandId });
        }

        public void ExceptionReceived(CommandDto command)
        {
            noahLog.LogDebug($"{nameof(ExceptionReceived)}: {command}");

            // These four argument keys must be present, otherwise the indexer throws and the
            // pending call is left waiting.
            var exceptionMessage = (string)command.Arguments["ExceptionMessage"];
            var exceptionStackTrace = (string)command.Arguments["ExceptionStackTrace"];
            var exceptionType = (string)command.Arguments["ExceptionType"];
            var originalCommand = (string)command.Arguments["OriginalCommand"];
            var exceptionMessageForLog = $"{originalCommand} has thrown: {exceptionType}, {exceptionMessage}, {exceptionStackTrace}";
            if (taskCompletionSource.TryRemove(command.RespondingTo, out var ctx))
            {
                ctx.SetException(new ProxiedCallFailedException(exceptionMessageForLog));
            }
            else
            {
                noahLog.Log(LogLevel.Error,
                    $"{AppDomain.CurrentDomain.FriendlyName} While handling exception Missing taskCompletionSource for {command.RespondingTo}");
            }
        }

        public void CommunicationFailed(CommandDto command)
        {
            noahLog.LogDebug($"{nameof(CommunicationFailed)}: {command}");

            var exceptionMessage = (string)command.Arguments["ExceptionMessage"];
            var exceptionStackTrace = (string)command.Arguments["ExceptionStackTrace"];
            var exceptionType = (string)command.Arguments["ExceptionType"];
            var originalCommand = (string)command.Arguments["OriginalCommand"];
            var exceptionMessageForLog = $"{originalCommand} has thrown: {exceptionType}, {exceptionMessage}, {exceptionStackTrace}";
            if (taskCompletionSource.TryRemove(command.RespondingTo, out var ctx))
            {
                ctx.SetException(new CommunicationWithNoahProxyFailedException(exceptionMessageForLog));
            }
            else
            {
                noahLog.Log(LogLevel.Error,
                    $"{AppDomain.CurrentDomain.FriendlyName} While handling exception Missing taskCompletionSource for {command.RespondingTo}");
            }
        }

        /// <summary>
        /// Sends a heartbeat, then sleeps one pulse; the first failure calls noBeatReaction and
        /// ends the loop by rethrowing.
        /// </summary>
        public async Task RunHeartBeatLoop(ILogger log, Action<Exception> noBeatReaction, CancellationToken ct)
        {
            while (true)
            {
                try
                {
                    await TaskOrCancelled(
                        CallThatReturnsObject<CommandDto>(new CommandDto { Command = CommandType.HeartBeat }), ct);
                }
                catch (Exception e)
                {
                    log.Log(LogLevel.Error, $"##### [ERROR]{AppDomain.CurrentDomain.FriendlyName} \r\n {e.Message} \r\n {e.StackTrace}");
                    noBeatReaction(e);
                    throw;
                }

                await Task.Delay(heartBeatPulse, ct);
            }
        }

        /// <summary>
        /// Reads size-prefixed messages until end of stream, cancellation or StopLoop; cancellation
        /// ends quietly, other errors are reported and rethrown.
        /// </summary>
        public async Task RunReadLoop<T>(Stream stream, Func<T, Task<ProcessDataResult>> processData, ILogger log,
            CancellationToken ct, Action<Exception> onReadloopException = null)
        {
            byte[] readBuffer = new byte[ReadBufferSize];
            MemoryStream inputMessageStream = new MemoryStream();
            // The reader stays over the same memory stream; each message resets the stream and the
            // JSON reader leaves it open.
            StreamReader streamReader = new StreamReader(inputMessageStream);
            var serializer = new NewtonsoftJsonSerializer();

            while (true)
            {
                try
                {
                    var result = await TaskOrCancelled(
                        CopyNextMessageToMemoryStreamAsync(stream, readBuffer, inputMessageStream), ct);

                    if (result == MessageReadResult.EndOfStream)
                    {
                        log.Log(LogLevel.Information, "End of stream - closing read loop.");
                        break;
                    }

                    T command = serializer.DeserializeFromStream<T>(streamReader);

                    if (await processData(command) == ProcessDataResult.StopLoop)
                    {
                        break; 
                    }
                }
                catch (OperationCanceledException)
                {
                    log.Log(LogLevel.Information, "The readloop has been canceled");
                    break;
                }
                catch (Exception e)
                {
                    log.Log(LogLevel.Error,
                        $"##### [ERROR]{AppDomain.CurrentDomain.FriendlyName} \r\n {e.Message} \r\n {e.StackTrace}");
                    onReadloopException?.Invoke(e);
                    throw;
                }
            }
        }

        /// <summary>
        /// It creates a task that you can cancel with a cancellationToken.
        /// </summary>
        public static Task<T> TaskOrCancelled<T>(Task<T> task, CancellationToken ct)
        {
            // Return early if it's already completed.
            if (task.IsCompleted)
            {
                return task;
            }

            // Tcs that denotes the cancellation.
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);

            // Throws before registering so an already cancelled token faults the call instead of
            // returning a task that never completes.
            ct.ThrowIfCancellationRequested();
            CancellationTokenRegistration ctr = default;
            ctr = ct.Register(() =>
            {
                tcs.TrySetCanceled();
                ctr.Dispose();
            });


            // 2. Add continuation for the original task completion.
            task.ContinueWith(t =>
            {
                // 3. Set the result.
                if (t.Status == TaskStatus.RanToCompletion)
                {
                    tcs.TrySetResult(t.Result);
                }

                // 4. or Cancel.
                else if (t.IsCanceled)
                {
                    tcs.TrySetCanceled();
                }

                // Or set the exception
                else if (t.IsFaulted)
                {
                    // t.Exception is an AggregateException, so awaiting callers see it wrapped
                    // rather than the inner exception.
                    tcs.TrySetException(t.Exception);
                }

                // Releases the token registration once the task finishes, so a long lived token
                // doesn't keep every finished call alive.
                ctr.Dispose();
            });

            // 5. Return the task.
            return tcs.Task;
        }

        public static int GetTimeoutForProxyConnectionSetupAndDisposalFromConfiguration()
        {
            return GetIntValueFromConfiguration("NamedPipeProxyConnectionSetupAndDisposalTimeout", 60);
        }

        public static int GetStopImcServerTimeoutFromConfiguration()
        {
            return GetIntValueFromConfiguration("NamedPipeProxyStopImcServerTimeout", 30);
        }

        public static int GetHeartbeatFromConfiguration()
        {
            return GetIntValueFromConfiguration("NamedPipeProxyHeartbeat", 6);
        }

        private static int GetIntValueFromConfiguration(string appConfigName, int defaultValue)
        {
            // Missing or non-integer settings fall back to the default; values are in seconds.
            if (int.TryParse(ConfigurationManager.AppSettings[appConfigName], out int value))
            {
                return value;
            }

            return defaultValue;
        }

        private const int HeartbeatTimeoutAsHeartbeatPulseMultiplier = 5;

        /// <summary>
        /// Frame layout: a 4-byte Int32 length in machine byte order, followed by that many bytes
        /// of JSON.
        /// </summary>
        private static async Task<MessageReadResult> CopyNextMessageToMemoryStreamAsync(
            Stream stream, byte[] buffer, MemoryStream messageBuffer)
        {
            messageBuffer.Position = 0;
            messageBuffer.SetLength(0);

            // Reads until all 4 header bytes have arrived; a read of zero is treated as end of
            // stream.
            int headerBytesRead = 0;
            while (headerBytesRead < HeaderSize)
            {
                int readBytes = await stream.ReadAsync(buffer, headerBytesRead, HeaderSize - headerBytesRead);
                if (readBytes == 0)
                {
                    return MessageReadResult.EndOfStream;
                }

                headerBytesRead += readBytes;
            }

            int messageSize = BitConverter.ToInt32(buffer, 0);

            CopyBytesResult r = await CopyBytesAsync(stream, messageBuffer, buffer, messageSize);
            if (r == CopyBytesResult.EndOfStream)
            {
                return MessageReadResult.EndOfStream;
            }

            messageBuffer.Position = 0;

            return MessageReadResult.Ok;
        }

        private static async Task<CopyBytesResult> CopyBytesAsync(Stream inputStream, Stream outputStream, byte[] copyBuffer, int numBytesToCopy)
        {
            int remainingBytes = numBytesToCopy;
            // A size of zero or less copies nothing and yields an empty message.
            while (remainingBytes > 0)
            {
                // Copies in chunks of at most the buffer size; a 150000-byte message takes at
                // least three reads of 65536, 65536 and 18928 bytes.
                int readLength = Math.Min(copyBuffer.Length, remainingBytes);
                int readBytes = await inputStream.ReadAsync(copyBuffer, 0, readLength);
                if (readBytes == 0)
                {
                    return CopyBytesResult.EndOfStream;
                }

                await outputStream.WriteAsync(copyBuffer, 0, readBytes);

                remainingBytes -= readBytes;
            }

            return CopyBytesResult.AllCopied;
        }

        private static RetryPolicy CreateStartRetryPolicy()
        {
            return Policy.Handle<IOException>().Or<TimeoutException>()
                .WaitAndRetry(StartRetryCount, retryIdx => TimeSpan.FromMilliseconds(retryIdx * 300));
        }

        enum MessageReadResult
        {
            Ok,
            EndOfStream
        }

        enum CopyBytesResult
        {
            AllCopied,
            EndOfStream
        }
    }
}
