/*
 * Runs a request/response exchange over GATT to query device information. One request byte, plus
 * an optional parameter byte, is written to a characteristic, and the answer arrives as one or
 * more notifications that are reassembled into a byte array. A semaphore serialises calls. Each
 * call enables notifications, resets the reassembly state, subscribes, writes the request and then
 * awaits a completion source, which is finished by the notification handler, by an error or by a
 * supervision timer. Notifications are filtered in the event handler and processed one at a time
 * on an ActionBlock; a timeout yields an empty array instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService;

namespace Syrora.MpHal.Ninjago.Protocol.UTL;

/// <summary>
/// The DetectInfo Service which is used to discover information about the device
/// </summary>
internal class DetectInfoService : IDetectInfoService, IDisposable
{

    private readonly IGattMedium gattMedium;
    private readonly string connectionId;
    private readonly string port;
    /// <summary>
    /// Reassembly buffer for the current request; it is cleared at the start of each call and
    /// otherwise only touched by the ActionBlock handler.
    /// </summary>
    private readonly List<byte> receivedData = new List<byte>();
    /// <summary>
    /// Processes matching notifications one at a time in arrival order, outside the medium's event
    /// handler.
    /// </summary>
    private readonly ActionBlock<(CharacteristicValueChangedEventArgs DetectInfoNotificationResponseEventArgs, LoggingScope LogScope)> receiveNotificationAction;
    /// <summary>
    /// Allows one exchange at a time, because the buffer, the reassembly state and the completion
    /// source are shared by the instance.
    /// </summary>
    private readonly SemaphoreSlim getDetectInfoLock = new(1);
    private const int DefaultSupervisionTimeout = 5000;
    private readonly int supervisionTimeout;
    private readonly ILogger? logger;
    /// <summary>
    /// Replaced on each call; completed with the reassembled data, the first error or the timeout
    /// exception.
    /// </summary>
    private TaskCompletionSource<byte[]> getDetectInfoTaskCompletionSource = null!;
    private TransportDataInfo transportDataInfo = null!;

    public DetectInfoService(IGattMedium gattMedium, string connectionId, string port, int supervisionTimeout = DefaultSupervisionTimeout)
    {
        this.gattMedium = gattMedium;
        this.connectionId = connectionId;
        this.port = port;
        this.supervisionTimeout = supervisionTimeout;

        this.receiveNotificationAction = new ActionBlock<(CharacteristicValueChangedEventArgs DetectInfoNotificationResponseEventArgs, LoggingScope LogScope)>(this.HandleNotificationReceived);
        this.logger = LoggerProvider.Instance?.GetLogger<DetectInfoService>();
    }

    /// <summary>
    /// This function is used to execute the "DetectHi" function provided by the device. It will return data which contains information about the "DetectHi" query selected in the operationCode.
    /// </summary>
    /// <param name="operationCode">Operation-code which indicates what information detectHi will return</param>
    /// <param name="parameters">Any possible information that the service will need</param>
    /// <returns>DetectInfo service data <see cref="DetectInfoServiceData"/></returns>
    public virtual async Task<byte[]> ExecuteDetectHIOperationAsync(byte operationCode, byte[] parameters)
    {
        // Only a single-byte parameter array is forwarded; any other length sends the operation
        // code alone.
        byte[] detectInfoRequestCommand = parameters.Length == 1
            ? new[] { operationCode, parameters[0] }
            : new[] { operationCode };

        var timeAllowedToTry = TimeSpan.FromMilliseconds(this.supervisionTimeout);
        // The supervision timeout also bounds the wait for a previous call to finish; if the lock
        // is not acquired in that time, the call throws instead of queueing.
        var acquired = await this.getDetectInfoLock.WaitAsync(timeAllowedToTry).ConfigureAwait(false);
        if (!acquired)
        {
            throw new InvalidOperationException("Attempt to open channel failed: The semaphore getDetectInfoLock was not released within the specified time");
        }

        // Lets the outer catch tell the supervision timeout apart from other NinjagoExceptions.
        const string expectedTimeoutExceptionMessage = $"{nameof(DetectInfoService)}.{nameof(this.ExecuteDetectHIOperationAsync)} did not complete within the configured timeout";

        try
        {
            await this.gattMedium.EnableNotificationAsync(this.connectionId, this.port, "4F6CF751-176C-4DE1-A25E-D218F1901CCF", "6C9BB68D-1E4E-4073-944F-6B06D849446D").ConfigureAwait(false);

            // RunContinuationsAsynchronously keeps the awaiting code from running inline on the
            // ActionBlock or timer thread that completes the task.
            this.getDetectInfoTaskCompletionSource = new TaskCompletionSource<byte[]>(TaskCreationOptions.RunContinuationsAsynchronously);

            using var cts = new CancellationTokenSource(this.supervisionTimeout);
            // If the timer fires before the response is complete, the awaited task faults with the
            // timeout message; TrySetException does nothing if a result already arrived.
            using var registration = cts.Token.Register(() =>
            {
                this.getDetectInfoTaskCompletionSource.TrySetException(new NinjagoException(expectedTimeoutExceptionMessage));
            });

            try
            {
                try
                {
                    // State is reset before subscribing, so fragments of this request are never
                    // appended to those of the previous one.
                    this.transportDataInfo = new TransportDataInfo(operationCode);
                    this.receivedData.Clear();

                    this.gattMedium.CharacteristicValueChanged += this.OnDetectInfoNotificationReceived;

                    // The write status is only checked for errors; the data itself comes back
                    // through notifications.
                    var response = await this.WriteDataRequestWithResponseHandling(detectInfoRequestCommand, cts).ConfigureAwait(false);
                    this.HandleResponse(response);

                }
                catch (Exception e)
                {
                    // Routes the error to the awaited task; if that task was already completed,
                    // e.g. by the timeout, the exception is rethrown directly.
                    var success = this.getDetectInfoTaskCompletionSource.TrySetException(e);
                    if (!success)
                    {
                        throw;
                    }
                }

                return await this.getDetectInfoTaskCompletionSource.Task.ConfigureAwait(false);
            }
            finally
            {
                // Unsubscribing and disabling notifications on every exit path keeps later traffic
                // out of a finished request.
                this.gattMedium.CharacteristicValueChanged -= this.OnDetectInfoNotificationReceived;
                await this.gattMedium.DisableNotificationAsync(this.connectionId, this.port, "4F6CF751-176C-4DE1-A25E-D218F1901CCF", "6C9BB68D-1E4E-4073-944F-6B06D849446D")
                    .ConfigureAwait(false);
            }
        }
        catch (NinjagoException e)
        {
            // Other NinjagoExceptions, including the status errors from HandleResponse, are
            // rethrown wrapped with the same message; only the timeout becomes an empty result.
            if (e.Message != expectedTimeoutExceptionMessage)
            {
                throw new NinjagoException(e.Message, e);
            }

            return Array.Empty<byte>();
        }
        finally
        {
            // Released last, after notifications are disabled, so the next call starts with
            // nothing left subscribed.
            this.getDetectInfoLock.Release();
        }
    }

    public async Task<Version> GetServiceVersion()
    {
        var versionByteArray = await this.gattMedium.ReadGattCharacteristicAsync(this.connectionId, this.port, "4F6CF751-176C-4DE1-A25E-D218F1901CCF", "C7E127D3-0215-43E6-BC26-3F331D3747A2").ConfigureAwait(false);
        // The first two bytes are taken as major and minor version; a shorter array throws
        // IndexOutOfRangeException.
        return new Version(versionByteArray[0], versionByteArray[1]);
    }

    private async Task<AttResponse> WriteDataRequestWithResponseHandling(byte[] data, CancellationTokenSource cts)
    {
        var attResponse = await this.gattMedium.WriteGattCharacteristicAsync(this.connectionId, this.port, "4F6CF751-176C-4DE1-A25E-D218F1901CCF", "19D82B8B-F66F-43DF-A843-8508E2DA564A", data).ConfigureAwait(false);
        // Status 0xFE leads to another write after 100 ms, repeated until another status arrives
        // or the supervision token is cancelled.
        if (this.IsRetryNecessary(attResponse) && !cts.IsCancellationRequested)
        {
            // In a couple of HIs encountered that responded with this error code. The tests then fail. Therefore, adding a small delay so that the HI is ready to take on another request.
            await Task.Delay(100).ConfigureAwait(false);
            attResponse = await this.WriteDataRequestWithResponseHandling(data, cts).ConfigureAwait(false);
        }

        return attResponse;
    }

    private bool IsRetryNecessary(AttResponse attResponse)
    {
        const byte retryStatusCode = 0xFE;
        if (retryStatusCode == attResponse.StatusCode)
        {
            UtlGattErrorDefinitions.UtlGattErrorCodeToMessageMap.TryGetValue(attResponse.StatusCode, out var errorDescription);
            this.logger?.Info(() => $"[{nameof(this.ExecuteDetectHIOperationAsync)}] {errorDescription}, retry again.");

            return true;
        }

        return false;
    }

    private void HandleResponse(AttResponse attResponse)
    {
        var responseCode = attResponse.StatusCode;
        UtlGattErrorDefinitions.UtlGattErrorCodeToMessageMap.TryGetValue(responseCode, out var errorDescription);
        this.logger?.Debug(() => $"[{nameof(this.ExecuteDetectHIOperationAsync)}] Requested DetectInfo, got response code: {responseCode}, description: {errorDescription}");

        // 0x06 : InvalidOffset
        // 0xFD : ApplicationError
        if (responseCode is 0x06 or 0xFD)
        {
            throw new NinjagoException("[ExecuteDetectHIOperationAsync] " + errorDescription);
        }
    }

    private void OnDetectInfoNotificationReceived(object? sender, CharacteristicValueChangedEventArgs detectInfoDataRespEventArgs)
    {
        // The medium raises events for every characteristic, so only notifications from the
        // enabled characteristic on this port are queued.
        var portIsMatching = detectInfoDataRespEventArgs.Port.Equals(this.port, StringComparison.OrdinalIgnoreCase);
        var serviceIdIsMatching = detectInfoDataRespEventArgs.ServiceUid.Equals("4F6CF751-176C-4DE1-A25E-D218F1901CCF", StringComparison.OrdinalIgnoreCase);
        var characteristicIdIsMatching = detectInfoDataRespEventArgs.CharacteristicUid.Equals("6C9BB68D-1E4E-4073-944F-6B06D849446D", StringComparison.OrdinalIgnoreCase);

        if (portIsMatching && serviceIdIsMatching && characteristicIdIsMatching)
        {
            // The caller's logging scope travels with the item, so the handler logs in the same
            // context.
            this.receiveNotificationAction.Post((detectInfoDataRespEventArgs, this.logger?.GetScope()!));
        }
    }

    private void HandleNotificationReceived((CharacteristicValueChangedEventArgs DetectInfoDataResponseEventArgs, LoggingScope logScope) input)
    {
        var (inputDetectInfoDataRespEventArgs, logScope) = input;
        using var disposableLogScope = this.logger?.SetScopedContext(logScope);

        try
        {
            var rawData = new ByteBuffer(inputDetectInfoDataRespEventArgs.Value);
            // The first byte of every notification is the transport byte that TransportDataInfo
            // uses to judge first, last and in-order fragments.
            var transportDataInfoByte = rawData.GetByte();

            // Only a first fragment carries an opcode byte; one that does not match the requested
            // opcode is dropped.
            if (this.transportDataInfo.IsFirstFragment(transportDataInfoByte))
            {
                var opcodeByte = rawData.GetByte();
                if (!this.transportDataInfo.CheckIfNotificationHasCorrectOpcode(opcodeByte))
                {
                    this.logger?.Warn(() => $"Notification received with start bit set but with wrong opcode. Opcode received: '0x{opcodeByte:X}'.");
                    return;
                }
            }

            if (this.transportDataInfo.CheckIfNotificationHasCorrectOrder(transportDataInfoByte))
            {
                // All bytes after the header bytes are payload and are appended in arrival order.
                this.receivedData.AddRange(rawData.GetRemainingBytes());

                if (this.transportDataInfo.IsLastFragment(transportDataInfoByte))
                {
                    // TrySetResult has no effect if the timeout already faulted the task.
                    this.getDetectInfoTaskCompletionSource.TrySetResult(this.receivedData.ToArray());
                }
            }
            else
            {
                this.logger?.Warn(() => $"Notification received in wrong order. transport byte received: '0x{transportDataInfoByte:X}'.");
            }
        }
        catch (Exception e)
        {
            // Errors are logged and swallowed so that one bad notification does not fault the
            // ActionBlock and stop all later processing.
            this.logger?.Error($"An exception occured in {nameof(this.HandleNotificationReceived)}", e);
        }
    }

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Dispose pattern implementation <see href="https://learn.microsoft.com/en-us/dotnet/standard/garbage-collection/implementing-dispose"/>
    /// </summary>
    /// <param name="disposing">Indicates if called from Dispose() otherwise finalizer.</param>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Only the semaphore is disposed here.
            this.getDetectInfoLock?.Dispose();
        }
    }
}
