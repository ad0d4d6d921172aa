/*
 * Exchanges UTL messages over a transport. Outgoing messages are split into MTU-sized parts and
 * sent, while incoming parts arrive through a nested receiver callback that reassembles them,
 * raises events and queues completed messages for the receive methods. ConnectAsync must run
 * first, since it creates that callback. SendReceiveAsync runs a send task and a polling receive
 * task at the same time; they share a cancellation source that the send side arms with
 * ServiceResponseTimeout once sending ends, which bounds how long the receive loop waits. A
 * transport error reported to the callback is kept and rethrown by later receive calls.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.Ninjago.Protocol.UTL;

public class UtlMessageClient : IUtlMessageClient
{
    private const int DefaultProcessingTimeoutInSeconds = 30;
    /// <summary>
    /// Poll interval of the receive loop, used as the wait for each poll.
    /// </summary>
    private readonly TimeSpan communicationTimeout = TimeSpan.FromMilliseconds(100);
    /// <summary>
    /// Each entry is the batch of complete messages reassembled from one incoming PDU; a batch can
    /// be empty.
    /// </summary>
    private readonly BlockingCollection<UtlMessage[]> receivedData = new();
    private readonly ILogger? logger;

    /// <summary>
    /// Counted from the moment sending finishes, not from the start of the exchange; the default is
    /// 30 seconds.
    /// </summary>
    public TimeSpan ServiceResponseTimeout { get; set; } = TimeSpan.FromSeconds(DefaultProcessingTimeoutInSeconds);

    private CancellationTokenSource? sendReceiveCancellationTokenSource;
    private readonly IUtlTransport transport;
    private volatile bool disposed;
    private UtlPduReceiver? callbacks;
    /// <summary>
    /// Reassembly state for incoming non-event parts; it persists across PDUs, so a message split
    /// over several PDUs is completed later.
    /// </summary>
    private MessageSequence messageSequence = new();
    private Task? receiveTask;

    internal UtlMessageClient(IUtlTransport transport)
    {
        this.transport = transport;
        logger = LoggerProvider.Instance?.GetLogger<UtlMessageClient>();
    }

    public event EventHandler<UtlEventReceivedEventArgs>? EventDataReceived;


    public bool IsConnected { get; private set; }

    public UtlVersion Version => transport.Version;

    public async Task<bool> ConnectAsync()
    {
        callbacks = new UtlPduReceiver(this);
        var connected = await transport.ConnectAsync(callbacks).ConfigureAwait(false);
        IsConnected = connected;
        return IsConnected;
    }

    /// <summary>
    /// On success the partial reassembly and the receiver callback are dropped, so a later connect
    /// starts clean; on failure the client stays marked connected.
    /// </summary>
    public async Task<bool> DisconnectAsync()
    {
        var disconnected = await transport.DisconnectAsync().ConfigureAwait(false);

        IsConnected = !disconnected;
        if (disconnected)
        {
            messageSequence?.Clear();
            callbacks = null;
        }

        return disconnected;
    }

    public async Task SendAsync(CancellationToken cancellationToken,
        params UtlMessage[] requests)
    {
        ArgumentNullException.ThrowIfNull(requests, nameof(requests));
        if (requests.Length == 0)
        {
            throw new ArgumentOutOfRangeException(nameof(requests));
        }

        // Maps each request to its parts so send status can be folded back per message; passing
        // the same message instance twice makes Dictionary.Add throw.
        var parts = new Dictionary<UtlMessage, IEnumerable<MessagePart>>();
        var messageParts = new List<MessagePart>();
        foreach (var request in requests)
        {
            // This local sequence splits an outgoing request and is separate from the reassembly
            // field of the same name.
            var messageSequence = new MessageSequence(request, transport.TransportMtu);
            parts.Add(request, messageSequence);
            messageParts.AddRange(messageSequence);
        }

        try
        {
            await transport.SendAsync(cancellationToken, messageParts.ToArray()).ConfigureAwait(false);
        }
        finally
        {
            // Runs even when the transport throws, so callers can see which messages got out. A
            // message counts as sent only if every one of its parts was sent, and it takes the
            // error id of its first part that has one.
            foreach (var part in parts)
            {
                part.Key.IsSent = part.Value.All(v => v.IsSent);
                part.Key.ErrorId = part.Value.FirstOrDefault(v => v.ErrorId != null)?.ErrorId;
                if (!part.Key.IsSent)
                {
                    logger?.Debug(
                        () =>
                            $"UTL message: {part.Key} had parts not marked sent.\r\nMessageParts:\r\n{string.Join(Environment.NewLine, part.Value.Select(v => v.Identifier + " isSent: " + v.IsSent))}.");
                }
            }
        }
    }

    public Task<UtlMessage[]> ReceiveAsync()
    {
        return TryReceiveAsync(Timeout.InfiniteTimeSpan);
    }

    /// <summary>
    /// Blocks the calling thread for up to the timeout and returns an already completed task.
    /// </summary>
    public Task<UtlMessage[]> TryReceiveAsync(TimeSpan timeout)
    {
        // The first transport error stays recorded and is rethrown on every call until a new
        // connect replaces the receiver.
        if (callbacks?.Exception != null)
        {
            throw callbacks.Exception;
        }

        CancellationTokenSource? linkedCancellationTokenSource = null;
        try
        {
            linkedCancellationTokenSource =
                CancellationTokenSource.CreateLinkedTokenSource(sendReceiveCancellationTokenSource?.Token ??
                                                                CancellationToken.None);
            // Timeout.InfiniteTimeSpan converts to -1 ms, which TryTake treats as waiting forever.
            // The linked token lets the response timeout of SendReceiveAsync cut the wait short.
            if (receivedData.TryTake(out var message, Convert.ToInt32(timeout.TotalMilliseconds), linkedCancellationTokenSource.Token))
            {
                return Task.FromResult(message);
            }
        }
        catch (OperationCanceledException)
        {
        }
        finally
        {
            linkedCancellationTokenSource?.Dispose();
        }

        // Timeout and cancellation both end here with an empty array, which looks the same as an
        // empty batch.
        return Task.FromResult(Array.Empty<UtlMessage>());
    }

    /// <summary>
    /// Called from the transport callback for each PDU. Event parts bypass reassembly. Non-event
    /// parts are appended until the sequence is final; it is then converted and a fresh sequence is
    /// started. One batch is queued per call, even when it holds no completed message.
    /// </summary>
    private void ProcessReceivedMessage(IList<MessagePart> data)
    {
        var receivedMessages = new List<UtlMessage>();
        foreach (var part in data)
        {
            if (part.MessageType == MessageType.Event)
            {
                // Events must fit a single header frame flagged EndMessage; anything else throws.
                if (part.FrameType == FrameType.Header && part.Flags.HasFlag(MessageFlags.EndMessage))
                {
                    EventDataReceived?.Invoke(this, new UtlEventReceivedEventArgs(part.ServiceHandle, part.Code, part.Payload));
                }
                else
                {
                    throw new InvalidOperationException(
                        "Only events as header frame-type are supported. Received frame-type: FrameType");
                }
            }
            else
            {
                messageSequence.AddPart(part);
            }

            logger?.Debug(() => $"{part}");

            if (messageSequence.Final)
            {
                receivedMessages.Add(messageSequence.ToMessage());
                messageSequence = new MessageSequence();
            }
        }

        receivedData.Add(receivedMessages.ToArray());
    }

    public Task SetKeepAlivePeriodAsync(TimeSpan keepAlivePeriod)
    {
        return transport.SetKeepAlivePeriodAsync(keepAlivePeriod);
    }

    /// <summary>
    /// Replaces the cancellation source of any previous exchange, then starts sending and receiving
    /// together; the receive task writes the shared result variable.
    /// </summary>
    public async Task<IList<UtlMessage>> SendReceiveAsync(CancellationToken cancellationToken,
        params UtlMessage[] requests)
    {
        ArgumentNullException.ThrowIfNull(requests, nameof(requests));

        sendReceiveCancellationTokenSource?.Dispose();
        sendReceiveCancellationTokenSource = new CancellationTokenSource();

        IList<UtlMessage> result = new List<UtlMessage>();

        var sendTask =
            Task.Run(() => SendMessagesAsync(cancellationToken, requests), sendReceiveCancellationTokenSource.Token);

        receiveTask = Task.Run(async () => result = await ReceiveMessagesAsync(sendTask, requests).ConfigureAwait(false), sendReceiveCancellationTokenSource.Token);

        var start = DateTime.Now;
        // Exceptions from sending propagate from here.
        await sendTask.ConfigureAwait(false);
        try
        {
            await receiveTask.ConfigureAwait(false);
        }
        catch (TaskCanceledException ex)
        {
            // A cancelled receive task is treated as a failed exchange: it is logged, the client
            // disconnects and is marked disconnected, and whatever replies were collected,
            // possibly none, are returned.
            logger?.Error(
                $"UTL send/receive duration: {(DateTime.Now - start).TotalMilliseconds} ms. Received {result.Count} of {requests.Length} sending UTL message(s).", ex);
            try
            {
                await DisconnectAsync().ConfigureAwait(false);
                IsConnected = false;
            }
            catch (Exception e)
            {
                logger?.Error("Failed disconnecting during cancellation of receive task.", e);
            }
        }

        return result;
    }

    public Task<bool> AuthenticateAsync()
    {
        return transport.AuthenticateAsync();
    }

    private async Task SendMessagesAsync(CancellationToken cancellationToken, UtlMessage[] requests)
    {
        try
        {
            await SendAsync(cancellationToken, requests).ConfigureAwait(false);
            if (logger?.IsDebugEnabled ?? false)
            {
                logger.Debug(() =>
                    $"Sending done of {requests.Count(r => r.IsSent)} UTL message(s). Id's: '{string.Join(",", requests.Where(r => r.IsSent).Select(r => r.Identifier))}'.");

                if (requests.Any(r => !r.IsSent))
                {
                    logger.Debug(() =>
                        $"Failed sending {requests.Count(r => !r.IsSent)} UTL message(s).\r\n'{string.Join(Environment.NewLine, requests.Where(r => !r.IsSent).Select(r => r.ToString()))}");
                }
            }
        }
        catch (Exception e)
        {
            var notSentMessages = requests.Where(r => !r.IsSent).ToList();
            var message =
                $"Failed sending {notSentMessages.Count} of {requests.Length} UTL message(s).\r\n{string.Join("\r\n", notSentMessages)}";
            logger?.Error(message, e);
            throw;
        }
        finally
        {
            // Arms the response timeout whether sending succeeded or failed; with the default,
            // that is 30 s after sending ended.
            sendReceiveCancellationTokenSource!.CancelAfter(ServiceResponseTimeout);
        }
    }

    /// <summary>
    /// Replies are counted, not matched to request identifiers. Example: 3 requests of which 2 were
    /// sent; once sending has completed and 2 replies are in, the second exit applies. After the
    /// timeout, the loop runs another 100 ms poll each time data still arrives, and it stops at the
    /// first empty poll.
    /// </summary>
    private async Task<IList<UtlMessage>> ReceiveMessagesAsync(Task sendTask, UtlMessage[] requests)
    {
        var result = new List<UtlMessage>();
        while (true)
        {
            // Once the response timeout has fired, the shared token is cancelled, so late replies
            // are polled without it.
            var responses = sendReceiveCancellationTokenSource!.IsCancellationRequested
                ? (receivedData.TryTake(out var late, communicationTimeout) ? late : Array.Empty<UtlMessage>())
                : await TryReceiveAsync(communicationTimeout).ConfigureAwait(false);
            if (responses.Any())
            {
                result.AddRange(responses);
                logger?.Debug(
                    () =>
                        $"Received {responses.Length} UTL message(s): \r\n{string.Join("\r\n", responses.Select(r => r.ToString()))}\r\nTotal content size: {responses.Sum(r => r.Content.Length)}.");
            }

            if (sendTask.IsCompleted && result.Count == requests.Length)
            {
                logger?.Debug(() => $"All messages received ({result.Count}), exiting receive thread.");
                return result;
            }

            if (sendTask.IsCompleted && result.Count >= requests.Count(r => r.IsSent))
            {
                logger?.Warn(() =>
                    $"Received a reply for all sent messages ({result.Count} of {requests.Count(r => r.IsSent)}). Sending has ended with status: {sendTask.Status}, exiting receive thread. A total of {requests.Length} where queued.");
                return result;
            }

            // A failed send ends receiving with whatever has arrived so far.
            if (sendTask.IsFaulted)
            {
                return result;
            }

            if (sendReceiveCancellationTokenSource!.IsCancellationRequested)
            {
                if (responses.Length == 0)
                {
                    break;
                }

                logger?.Info(() =>
                    $"Received thread cancellation requested (timeout: {ServiceResponseTimeout.TotalMilliseconds} ms), but only {result.Count} of {responses.Length} messages have been received. Extending receive with an additional {communicationTimeout.TotalMilliseconds} ms.");
            }
        }

        logger?.Warn(
            $"Received thread cancellation requested (timeout: {ServiceResponseTimeout.TotalMilliseconds} ms). Exiting receive thread. Received {result.Count} of {requests.Count(r => r.IsSent)} sent. A total of {requests.Length} where queued.");
        return result;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }


    /// <summary>
    /// The queue, cancellation source and transport are released only on the first explicit
    /// dispose.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposed & disposing)
        {
            receivedData?.Dispose();
            sendReceiveCancellationTokenSource?.Dispose();
            transport?.Dispose();
        }

        disposed = true;
    }

    private class UtlPduReceiver : IUtlPduReceiver<IList<MessagePart>>
    {
        private readonly UtlMessageClient utlMessageClient;

        public Exception? Exception { get; set; }

        public UtlPduReceiver(UtlMessageClient utlMessageClient)
        {
            this.utlMessageClient = utlMessageClient;
        }

        public void PduReceived(IList<MessagePart> message)
        {
            utlMessageClient.ProcessReceivedMessage(message);
        }

        /// <summary>
        /// Only the first error is kept for rethrowing; later ones are just logged.
        /// </summary>
        public void ErrorOccurred(Exception exception)
        {
            if (Exception == null)
            {
                Exception = exception;
            }
            else
            {
                utlMessageClient.logger?.Error(exception.Message, exception);
            }
        }
    }
}
