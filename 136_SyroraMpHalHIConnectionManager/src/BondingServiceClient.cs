/*
 * Drives the bonding GATT service through IChipService: it switches notifications on the
 * bonded-device-info characteristic and writes commands to the access-command characteristic. A
 * read is paired with the registered BondingServiceChipCallbacks to gather the reply.
 * SubscribeAsync must run for a session and port before GetBondedStreamingDevicesAsync, whose
 * dictionary indexer throws KeyNotFoundException for an unknown pair. Writes go out without
 * response, so results arrive only as notifications, bounded by a three-second timeout. Chip
 * command failures are logged and rethrown unchanged.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.ChipService.ChipCommands.LegacyRemoteControl;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.HIConnectionManager;

internal class BondingServiceClient : IBondingServiceClient
{
    private readonly ILogger logger;
    private readonly IChipService chipService;

    public const string GalmeriaBondingGattService = "0A23AE62-C4C2-43D1-87B1-E8C83839A063";
    public const string BondedDeviceInfoAccessCommandCharacteristics = "6EFAB52E-3002-4764-9430-016CEF4DFC87";
    public const string BondedDeviceInfoCharacteristics = "34DFC7CB-5252-430B-BA6D-DF2FE87914E7";

    /// <summary>
    /// Holds one callbacks object per (sessionId, port) pair. TryAdd and TryRemove keep a pair from
    /// being registered or removed twice.
    /// </summary>
    private readonly ConcurrentDictionary<(string, string), IBondingServiceChipCallbacks> callbacks = new();

    public BondingServiceClient(ILogger<BondingServiceClient> logger, IChipService chipService)
    {
        this.logger = logger;
        this.chipService = chipService;
    }

    public async Task RemoveBondedStreamingDeviceAsync(string sessionId, string port, int deviceHandle)
    {
        if (deviceHandle < 0)
        {
            throw new ArgumentException($"{nameof(deviceHandle)} cannot be a negative value");
        }

        // Negative handles are rejected above. The (byte) cast keeps only the low eight bits in
        // the default unchecked context, so a handle of 258 is sent as 2.
        var data = new[] { (byte)0x02, (byte)deviceHandle };
        await WriteToCharacteristicWithoutResponseAsync(
                sessionId, port, GalmeriaBondingGattService, BondedDeviceInfoAccessCommandCharacteristics, data)
            .ConfigureAwait(false);
    }

    public async Task<BondedDeviceInfo[]> GetBondedStreamingDevicesAsync(string sessionId, string port)
    {
        // The source is created before the write so that a fast reply is not dropped by the
        // callbacks' null-or-completed check.
        var completionSource =
            callbacks[(sessionId, port)].CreateStreamingDevicesCompletionSource();

        byte[] data = new byte[] { 1, 0 };
        var timeout = TimeSpan.FromSeconds(3);
        const string methodName = nameof(GetBondedStreamingDevicesAsync);

        try
        {
            // The registration faults the completion source with TimeoutException after three
            // seconds, so a timeout comes out of the await below as that exception. Leaving this
            // scope disposes the registration, so the timer cannot fire after the call returns.
            using var cts = new CancellationTokenSource(timeout);
            // TrySetException does nothing if the task already completed before the timeout fires,
            // for example after a disconnect error.
            using var _ = cts.Token.Register(() =>
            {
                completionSource.TrySetException(new TimeoutException(
                    $"{methodName} did not complete within the configured timeout of {timeout.TotalSeconds} seconds."));
            });

            await WriteToCharacteristicWithoutResponseAsync(
                    sessionId, port, GalmeriaBondingGattService, BondedDeviceInfoAccessCommandCharacteristics, data)
                .ConfigureAwait(false);

            try
            {
                // This completes when the callbacks see an end-of-data value, or faults on
                // disconnect, malformed data or timeout. Each failure is logged here and rethrown
                // as it is.
                return await completionSource.Task.ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                logger?.Error($"{methodName} failed for sessionId: {sessionId}, port: {port}", exception);
                throw;
            }
        }
        catch (TaskCanceledException taskCanceledException)
        {
            // Only a TaskCanceledException from the write or from the awaited task lands here, and
            // it is rewrapped with a timeout message. The TimeoutException from the registration
            // passes through unchanged.
            throw new TaskCanceledException(
                $"{nameof(BondingServiceClient)}->{methodName} timed out. took longer than: {timeout.TotalMilliseconds} millisec.",
                taskCanceledException);
        }
    }

    private async Task WriteToCharacteristicWithoutResponseAsync(
        string sessionId, string port, string serviceUid, string characteristicsUid, byte[] data)
    {
        try
        {
            var command = new WriteToCharacteristicChipCommand(WriteToCharacteristicType.WriteWithoutResponse)
            {
                SessionId = sessionId,
                Port = port,
                ServiceUid = serviceUid,
                CharacteristicsUid = characteristicsUid,
                Data = data
            };

            await chipService.ExecuteChipCommandAsync(sessionId, port, command).ConfigureAwait(false);
        }
        catch (Exception exception)
        {
            logger?.Error($"WriteToCharacteristicWithoutResponse failed for sessionId: {sessionId}, port: {port}, serviceUid: {serviceUid}, characteristicsUid: {characteristicsUid}",
                exception);
            throw;
        }
    }

    public Task SubscribeAsync(string sessionId, string port, IBondingServiceChipCallbacks callbacks)
    {
        // A duplicate pair keeps its first callbacks and skips the chip subscription, but
        // notifications are still enabled again below.
        if (this.callbacks.TryAdd((sessionId, port), callbacks))
        {
            // The chip subscription is keyed by session alone, and the callbacks filter
            // characteristic values by port themselves.
            chipService.Subscribe(sessionId, callbacks);
        }
        else
        {
            logger?.Debug(() => $"Could not subscribe callbacks for session {sessionId} and port {port}");
        }

        return SetNotificationsAtCharacteristicsAsync(sessionId, port, enable: true);
    }

    public Task UnsubscribeAsync(string sessionId, string port)
    {
        // Notifications are disabled even when no callbacks were registered for the pair.
        if (callbacks.TryRemove((sessionId, port), out var callback))
        {
            chipService.Unsubscribe(sessionId, callback);
        }
        else
        {
            logger?.Debug(() => $"Could not unsubscribe callbacks for session {sessionId} and port {port}");
        }

        return SetNotificationsAtCharacteristicsAsync(sessionId, port, enable: false);
    }

    private async Task SetNotificationsAtCharacteristicsAsync(string sessionId, string port, bool enable)
    {
        try
        {
            var command = CreateCommand(sessionId, port, enable);
            await chipService.ExecuteChipCommandAsync(sessionId, port, command).ConfigureAwait(false);
        }
        catch (Exception exception)
        {
            logger?.Error($"SetNotificationsAtCharacteristicAsync failed for sessionId: {sessionId}, port: {port}, enable: {enable}",
                exception);
            throw;
        }
    }

    /// <summary>
    /// Targets only the bonded-device-info characteristic of the bonding service, which is the one
    /// BondingServiceChipCallbacks parses.
    /// </summary>
    private CharacteristicNotificationsChipCommand CreateCommand(string sessionId, string port, bool enable)
    {
        var command = new CharacteristicNotificationsChipCommand
        {
            SessionId = sessionId, Port = port, ServiceUid = GalmeriaBondingGattService,
            CharacteristicsUids = [BondedDeviceInfoCharacteristics], Enable = enable
        };
        return command;
    }
}
