/*
 * Represents a session that is not activated, either new or after deactivation; ActivateAsync is
 * its only allowed operation. Activation subscribes to Galmeria HI notifications, then to standard
 * battery service notifications when the Galmeria client reports no battery characteristic, and
 * returns an ActivatedState built from the same clients and logger provider.
 */
using Syrora.MpHal.ChipService;
using Syrora.MpHal.LegacyRemoteControlManager;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.LegacyRemoteControlManager.LegacyRemoteControlState;

public class UninitializedState : LegacyRemoteControlState
{
    private readonly IChipService chipService;
    private readonly IGalmeriaHiServiceClient galmeriaHiServiceClient;
    private readonly IBatteryServiceClient batteryServiceClient;
    private readonly ILoggerProvider loggerProvider;

    /// <summary>
    /// enterStateException is null for a fresh session and holds the deactivation error when that
    /// step failed.
    /// </summary>
    internal UninitializedState(
        IChipService chipService,
        IGalmeriaHiServiceClient galmeriaHiServiceClient,
        IBatteryServiceClient batteryServiceClient,
        string sessionId,
        string port,
        ILoggerProvider loggerProvider,
        Exception enterStateException = null) : base(sessionId, port, enterStateException)
    {
        this.chipService = chipService;
        this.galmeriaHiServiceClient = galmeriaHiServiceClient;
        this.batteryServiceClient = batteryServiceClient;
        this.loggerProvider = loggerProvider;
    }

    public override async Task<LegacyRemoteControlState?> ActivateAsync(ILegacyRemoteControlEventCallbackHandler legacyRemoteControlEventCallbackHandler)
    {
        // The subscriptions are awaited one after the other; if either throws, the exception
        // propagates and no ActivatedState is created.
        await galmeriaHiServiceClient.SubscribeAsync(sessionId, port, legacyRemoteControlEventCallbackHandler).ConfigureAwait(false);

        if (!galmeriaHiServiceClient.IsBatteryInfoCharacteristicSupported(sessionId, port))
        {
            await batteryServiceClient
                .SubscribeAsync(
                    sessionId,
                    port,
                    new BatteryServiceChipCallbacks(sessionId, port, legacyRemoteControlEventCallbackHandler))
                .ConfigureAwait(false);
        }

        return new ActivatedState(chipService, galmeriaHiServiceClient, batteryServiceClient, sessionId, port, loggerProvider);
    }
}
