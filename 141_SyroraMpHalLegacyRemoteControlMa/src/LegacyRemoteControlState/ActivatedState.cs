/*
 * Handles every device operation while a session is activated by forwarding it to the Galmeria HI
 * service client together with the stored session ID and port. Battery reads are the exception:
 * when the Galmeria client reports no battery characteristic for the device, they go to the
 * standard battery service client instead, matching the subscription made during activation.
 * DeactivateAsync reverses those subscriptions and returns a new UninitializedState holding the
 * same clients, chip service and logger provider.
 */
using Syrora.MpHal.ChipService;
using Syrora.MpHal.LegacyRemoteControlManager;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.LegacyRemoteControlManager.LegacyRemoteControlState;

/// <summary>
/// Operations not overridden here, such as ActivateAsync, keep the base behaviour and throw
/// NotSupportedException, so a second activation is refused.
/// </summary>
public class ActivatedState : LegacyRemoteControlState
{
    /// <summary>
    /// Handed on unchanged to the UninitializedState that DeactivateAsync returns, as is the logger
    /// provider.
    /// </summary>
    private readonly IChipService chipService;
    private readonly IGalmeriaHiServiceClient galmeriaHiServiceClient;
    private readonly IBatteryServiceClient batteryServiceClient;
    private readonly ILogger logger;
    private readonly ILoggerProvider loggerProvider;

    /// <summary>
    /// Passes no entry exception to the base, since this state is only built after the activation
    /// subscriptions completed.
    /// </summary>
    internal ActivatedState(
        IChipService chipService,
        IGalmeriaHiServiceClient galmeriaHiServiceClient,
        IBatteryServiceClient batteryServiceClient,
        string sessionId,
        string port,
        ILoggerProvider loggerProvider) : base(sessionId, port, null)
    {
        this.chipService = chipService;
        this.galmeriaHiServiceClient = galmeriaHiServiceClient;
        this.batteryServiceClient = batteryServiceClient;
        this.loggerProvider = loggerProvider;
        // This logger is written to only when deactivation fails.
        logger = loggerProvider.GetLogger("ActivateAsync");
    }

    /// <summary>
    /// Like the forwarding methods below, this adds nothing but the session ID and port, so any
    /// argument checks and encoding happen past this point.
    /// </summary>
    public override Task SetVolumeAsync(int volume, bool volumeMuted, VolumeSource source)
    {
        return galmeriaHiServiceClient.SetVolumeAsync(sessionId, port, volume, volumeMuted, source);
    }

    public override Task<VolumeInfo> GetVolumeAsync(VolumeSource volumeSource)
    {
        return galmeriaHiServiceClient.GetVolumeAsync(sessionId, port, volumeSource);
    }

    public override Task<VolumeRanges> GetVolumeRangesAsync()
    {
        return galmeriaHiServiceClient.GetVolumeRangesAsync(sessionId, port);
    }

    public override Task SetProgramAsync(int programId)
    {
        return galmeriaHiServiceClient.SetProgramAsync(sessionId, port, programId);
    }

    public override Task<int> GetProgramAsync()
    {
        return galmeriaHiServiceClient.GetProgramAsync(sessionId, port);
    }

    public override Task<ProgramInfo[]> GetProgramInfoAsync()
    {
        return galmeriaHiServiceClient.GetProgramInfoAsync(sessionId, port);
    }

    public override Task<int> GetProgramInfoVersionAsync()
    {
        return galmeriaHiServiceClient.GetProgramInfoVersionAsync(sessionId, port);
    }

    public override Task<UsageInfo> GetUsageInfoAsync()
    {
        return galmeriaHiServiceClient.GetUsageInfoAsync(sessionId, port);
    }

    /// <summary>
    /// The support check runs on every call and is the same one used at activation and
    /// deactivation, so battery values come from whichever source was subscribed to.
    /// </summary>
    public override Task<BatteryInfo> GetBatteryInfoAsync()
    {
        if (galmeriaHiServiceClient.IsBatteryInfoCharacteristicSupported(sessionId, port))
        {
            return galmeriaHiServiceClient.GetBatteryInfoAsync(sessionId, port);
        }

        return batteryServiceClient.GetBatteryInfoAsync(sessionId, port);
    }

    public override Task<TinnitusModulationInfo> GetTinnitusModulationAsync()
    {
        return galmeriaHiServiceClient.GetTinnitusModulationAsync(sessionId, port);
    }

    public override Task SetTinnitusModulationAsync(bool isEnabled, TinnitusModulationType tinnitusModulationType)
    {
        return galmeriaHiServiceClient.SetTinnitusModulationAsync(sessionId, port, isEnabled, tinnitusModulationType);
    }

    public override Task<int[]> GetTinnitusBandAttenuationAsync()
    {
        return galmeriaHiServiceClient.GetTinnitusBandAttenuationAsync(sessionId, port);
    }

    public override Task SetTinnitusBandAttenuationAsync(int[] bandAttenuation)
    {
        return galmeriaHiServiceClient.SetTinnitusBandAttenuationAsync(sessionId, port, bandAttenuation);
    }

    public override Task<bool> GetNoiseSuppressionBoostAsync()
    {
        return galmeriaHiServiceClient.GetNoiseSuppressionBoostAsync(sessionId, port);
    }

    public override Task SetNoiseSuppressionBoostAsync(bool enableBoost)
    {
        return galmeriaHiServiceClient.SetNoiseSuppressionBoostAsync(sessionId, port, enableBoost);
    }

    public override Task SetStreamingBandGainsAsync(int[] bandGainsDb)
    {
        return galmeriaHiServiceClient.SetStreamingBandGainsAsync(sessionId, port, bandGainsDb);
    }

    public override Task SelectStreamingDeviceAsync(int deviceHandle, byte[] macAddress)
    {
        return galmeriaHiServiceClient.SelectStreamingDeviceAsync(sessionId, port, deviceHandle, macAddress);
    }

    public override Task<int[]> GetStreamingBandGainsAsync()
    {
        return galmeriaHiServiceClient.GetStreamingBandGainsAsync(sessionId, port);
    }

    public override Task SetUpdateFrequencyAsync(int updateFrequency)
    {
        return galmeriaHiServiceClient.SetUpdateFrequencyAsync(sessionId, port, updateFrequency);
    }

    /// <summary>
    /// Galmeria notifications are dropped first, then battery service notifications, but only when
    /// the same support check shows that source was used.
    /// </summary>
    public override async Task<LegacyRemoteControlState?> DeactivateAsync()
    {
        try
        {
            await galmeriaHiServiceClient.UnsubscribeAsync(sessionId, port).ConfigureAwait(false);

            // Reached only if the Galmeria unsubscribe succeeded; an exception there goes straight
            // to the catch block.
            if (!galmeriaHiServiceClient.IsBatteryInfoCharacteristicSupported(sessionId, port))
            {
                await batteryServiceClient.UnsubscribeAsync(sessionId, port).ConfigureAwait(false);
            }
        }
        catch (Exception ex)
        {
            // The failure is logged and not rethrown: the caller still receives an
            // UninitializedState, with the exception available through EnterStateException.
            logger.Error($"Error during deactivation of session {sessionId} and port {port}", ex);
            return new UninitializedState(chipService, galmeriaHiServiceClient, batteryServiceClient, sessionId, port, loggerProvider, ex);
        }

        return new UninitializedState(chipService, galmeriaHiServiceClient, batteryServiceClient, sessionId, port, loggerProvider);
    }

    public override Task<StreamingStateInfo> GetStreamingStateAsync()
    {
        return galmeriaHiServiceClient.GetStreamingStateAsync(sessionId, port);
    }
}
