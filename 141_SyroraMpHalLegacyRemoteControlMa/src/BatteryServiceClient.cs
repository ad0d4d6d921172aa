/*
 * Reads a device's battery level and switches battery-level notifications on or off by executing
 * chip commands through the chip service. SubscribeAsync registers a callbacks object once per
 * session and port and then enables notifications, while UnsubscribeAsync removes it and disables
 * them. Notification setup first tries the full 128-bit identifiers and falls back to the short
 * 16-bit ones when the chip reports no subscribed characteristics, remembering per session and
 * port which form was used. GetBatteryInfoAsync reads that record to pick the same form, so a
 * subscribe must have completed for the pair first.
 */
using System.Collections.Concurrent;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.ChipService.ChipCommands.LegacyRemoteControl;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.LegacyRemoteControlManager;

internal class BatteryServiceClient : IBatteryServiceClient
{
    private readonly ILogger logger;
    private readonly IChipService chipService;
    /// <summary>
    /// One callbacks object per (sessionId, port); TryAdd keeps the first one registered and
    /// ignores later ones for the same pair.
    /// </summary>
    private readonly ConcurrentDictionary<(string, string), IChipCallbacks> callbacks = new();
    /// <summary>
    /// True when the full-form identifiers were accepted, false after the short-form fallback.
    /// Entries are added but never removed here, so later notification changes for the same pair
    /// keep the first recorded value.
    /// </summary>
    private readonly ConcurrentDictionary<(string, string), bool> isCharacteristicsWithFullName = new();

    public BatteryServiceClient(ILogger<BatteryServiceClient> logger, IChipService chipService)
    {
        this.logger = logger;
        this.chipService = chipService;
    }

    public async Task<BatteryInfo> GetBatteryInfoAsync(string sessionId, string port)
    {
        var inputCommand = new ReadFromCharacteristicChipCommand
        {
            SessionId = sessionId,
            Port = port
        };

        try
        {
            // The indexer throws KeyNotFoundException when no subscribe has recorded a form for
            // this pair; that case becomes the InvalidOperationException below.
            if (isCharacteristicsWithFullName[(sessionId, port)])
            {
                inputCommand.ServiceUid = "0000180F-0000-1000-8000-00805F9B34FB";
                inputCommand.CharacteristicsUid = "00002A19-0000-1000-8000-00805F9B34FB";
            }
            else
            {
                inputCommand.ServiceUid = "180F";
                inputCommand.CharacteristicsUid = "2A19";
            }

            // The result is cast back to the command type that was sent, and the level is byte 0
            // of Data, so empty Data throws and is logged and rethrown by the general catch.
            var outputCommand = (ReadFromCharacteristicChipCommand)await this.chipService.ExecuteChipCommandAsync(sessionId, port, inputCommand).ConfigureAwait(false);
            return new BatteryInfo
            {
                Level = outputCommand.Data[0]
            };
        }
        catch (KeyNotFoundException)
        {
            // Thrown from inside a catch clause, this exception is not seen by the general catch
            // below and so is not logged.
            throw new InvalidOperationException(
                $"SessionId: {sessionId}, port: {port} has to be subscribed before calling this method");
        }
        catch (Exception e)
        {
            logger?.Error(
                $"ReadFromCharacteristicAsync failed for sessionId: {sessionId}, port: {port}, serviceUid: {inputCommand.ServiceUid}, characteristicsUid: {inputCommand.CharacteristicsUid}",
                e, nameof(GetBatteryInfoAsync));
            // A bare throw keeps the original stack trace for the caller.
            throw;
        }
    }

    public Task SubscribeAsync(string sessionId, string port, IChipCallbacks callbacks)
    {
        // A second subscribe for the same pair skips chipService.Subscribe but still re-sends the
        // enable command.
        if (this.callbacks.TryAdd((sessionId, port), callbacks))
        {
            this.chipService.Subscribe(sessionId, callbacks);
        }
        else
        {
            logger?.Debug(() => $"Could not subscribe callbacks for session {sessionId} and port {port}", caller: nameof(SubscribeAsync));
        }

        return this.SetNotificationsAtCharacteristicsAsync(sessionId, port, true);
    }

    public Task UnsubscribeAsync(string sessionId, string port)
    {
        // Unsubscribing a pair that was never subscribed still sends the disable command.
        if (callbacks.TryRemove((sessionId, port), out var chipCallbacks))
        {
            this.chipService.Unsubscribe(sessionId, chipCallbacks);
        }
        else
        {
            logger?.Debug(() => $"Could not unsubscribe callbacks for session {sessionId} and port {port}", caller: nameof(UnsubscribeAsync));
        }

        return this.SetNotificationsAtCharacteristicsAsync(sessionId, port, false);
    }

    private async Task SetNotificationsAtCharacteristicsAsync(string sessionId, string port, bool enable)
    {
        try
        {
            // first try to subscribe on characteristics in full version of UUIDs
            var inputCommand = this.CreateCommand(
                sessionId,
                port,
                enable,
                "0000180F-0000-1000-8000-00805F9B34FB",
                ["00002A19-0000-1000-8000-00805F9B34FB"]);

            var outputCommand =
                (CharacteristicNotificationsChipCommand)await this.chipService.ExecuteChipCommandAsync(
                    sessionId, port, inputCommand).ConfigureAwait(false);

            var isSubscribedAtCharacteristicsWithFullName = true;

            // if not then subscribe on characteristics in short version of UUIDs
            if (outputCommand.SubscribedCharacteristicsUids.Length == 0)
            {
                inputCommand = this.CreateCommand(
                    sessionId,
                    port,
                    enable,
                    "180F",
                    ["2A19"]);

                await this.chipService.ExecuteChipCommandAsync(sessionId, port, inputCommand).ConfigureAwait(false);

                isSubscribedAtCharacteristicsWithFullName = false;
            }

            // TryAdd fails when the pair already has an entry, for example when UnsubscribeAsync
            // runs after SubscribeAsync; the error is logged and the stored value stays as it was.
            if (!isCharacteristicsWithFullName.TryAdd((sessionId, port), isSubscribedAtCharacteristicsWithFullName))
            {
                logger?.Error(
                    "It wasn't possible to set a variable for short name for sessionId: " + sessionId + ", port: " + port,
                    nameof(SetNotificationsAtCharacteristicsAsync));
            }
        }
        catch (Exception e)
        {
            // Any failure from either command or the cast is logged and rethrown, so
            // SubscribeAsync and UnsubscribeAsync fault after their callback registration has
            // already changed.
            logger?.Error("SetNotificationsAtCharacteristicAsync failed for sessionId: " + sessionId + ", port: " + port, e, nameof(SetNotificationsAtCharacteristicsAsync));
            throw;
        }
    }

    /// <summary>
    /// Builds one notification command; enable decides whether notifications are turned on or off
    /// for the listed characteristics.
    /// </summary>
    private CharacteristicNotificationsChipCommand CreateCommand(string sessionId, string port, bool enable, string serviceUid, string[] characteristicUids)
    {
        return new CharacteristicNotificationsChipCommand
        {
            SessionId = sessionId,
            Port = port,
            ServiceUid = serviceUid,
            CharacteristicsUids = characteristicUids,
            Enable = enable
        };
    }
}
