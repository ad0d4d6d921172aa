/*
 * Defines the state base for a remote control session: it stores the session ID and port each
 * state works on and gives every operation a default that throws NotSupportedException naming the
 * session, port and concrete state type. A subclass overrides only the calls allowed while in that
 * state. ActivateAsync and DeactivateAsync return the next state rather than changing this object,
 * and a state can carry the exception raised while entering it.
 */
using Syrora.MpHal.LegacyRemoteControlManager;

namespace Syrora.MpHal.LegacyRemoteControlManager.LegacyRemoteControlState;

/// <summary>
/// Transitions create new state objects; callers switch state by holding the returned instance.
/// </summary>
public abstract class LegacyRemoteControlState
{
    /// <summary>
    /// Set once by the constructor and reused by every subclass call to address the device and in
    /// each rejection message.
    /// </summary>
    protected readonly string sessionId;
    protected readonly string port;
    /// <summary>
    /// Null for a normal entry; set, for example, when deactivation failed yet still produced an
    /// UninitializedState.
    /// </summary>
    protected Exception? enterStateException;

    public Exception? EnterStateException => enterStateException;

    /// <summary>
    /// Protected, so only subclasses create states; ActivatedState always passes null here.
    /// </summary>
    protected LegacyRemoteControlState(string sessionId, string port, Exception? enterStateException)
    {
        this.sessionId = sessionId;
        this.port = port;
        this.enterStateException = enterStateException;
    }

    /// <summary>
    /// These defaults are not async, so the exception is thrown at the call itself rather than
    /// stored in a returned Task.
    /// </summary>
    public virtual Task SetVolumeAsync(int volume, bool volumeMuted, VolumeSource source)
    {
        // GetType() names the runtime class, so calling this on UninitializedState reports that
        // class in the message.
        throw new NotSupportedException($"Method not allowed for sessionId: {sessionId}, port: {port} in {GetType()}");
    }

    public virtual Task<VolumeInfo> GetVolumeAsync(VolumeSource volumeSource)
    {
        throw new NotSupportedException($"Method not allowed for sessionId: {sessionId}, port: {port} in {GetType()}");
    }

    public virtual Task<VolumeRanges> GetVolumeRangesAsync()
    {
        throw new NotSupportedException($"Method not allowed for sessionId: {sessionId}, port: {port} in {GetType()}");
    }

    public virtual Task SetProgramAsync(int programId)
    {
        throw new NotSupportedException($"Method not allowed for sessionId: {sessionId}, port: {port} in {GetType()}");
    }

    public virtual Task<int> GetProgramAsync()
    {
        throw new NotSupportedException($"Method not allowed for sessionId: {sessionId}, port: {port} in {GetType()}");
    }

    public virtual Task<ProgramInfo[]> GetProgramInfoAsync()
    {
        throw new NotSupportedException($"Method not allowed for sessionId: {sessionId}, port: {port} in {GetType()}");
    }

    public virtual Task<int> GetProgramInfoVersionAsync()
    {
        throw new NotSupportedException($"Method not allowed for sessionId: {sessionId}, port: {port} in {GetType()}");
    }

    public virtual Task<UsageInfo> GetUsageInfoAsync()
    {
        throw new NotSupportedException($"Method not allowed for sessionId: {sessionId}, port: {port} in {GetType()}");
    }

    public virtual Task<BatteryInfo> GetBatteryInfoAsync()
    {
        throw new NotSupportedException($"Method not allowed for sessionId: {sessionId}, port: {port} in {GetType()}");
    }

    public virtual Task<TinnitusModulationInfo> GetTinnitusModulationAsync()
    {
        throw new NotSupportedException($"Method not allowed for sessionId: {sessionId}, port: {port} in {GetType()}");
    }

    public virtual Task SetTinnitusModulationAsync(bool isEnabled, TinnitusModulationType tinnitusModulationType)
    {
        throw new NotSupportedException($"Method not allowed for sessionId: {sessionId}, port: {port} in {GetType()}");
    }

    public virtual Task<int[]> GetTinnitusBandAttenuationAsync()
    {
        throw new NotSupportedException($"Method not allowed for sessionId: {sessionId}, port: {port} in {GetType()}");
    }

    public virtual Task SetTinnitusBandAttenuationAsync(int[] bandAttenuation)
    {
        throw new NotSupportedException($"Method not allowed for sessionId: {sessionId}, port: {port} in {GetType()}");
    }

    public virtual Task<bool> GetNoiseSuppressionBoostAsync()
    {
        throw new NotSupportedException($"Method not allowed for sessionId: {sessionId}, port: {port} in {GetType()}");
    }

    public virtual Task SetNoiseSuppressionBoostAsync(bool enableBoost)
    {
        throw new NotSupportedException($"Method not allowed for sessionId: {sessionId}, port: {port} in {GetType()}");
    }

    public virtual Task SetStreamingBandGainsAsync(int[] bandGainsDb)
    {
        throw new NotSupportedException($"Method not allowed for sessionId: {sessionId}, port: {port} in {GetType()}");
    }

    public virtual Task SelectStreamingDeviceAsync(int deviceHandle, byte[] macAddress)
    {
        throw new NotSupportedException($"Method not allowed for sessionId: {sessionId}, port: {port} in {GetType()}");
    }

    public virtual Task<int[]> GetStreamingBandGainsAsync()
    {
        throw new NotSupportedException($"Method not allowed for sessionId: {sessionId}, port: {port} in {GetType()}");
    }

    public virtual Task SetUpdateFrequencyAsync(int updateFrequency)
    {
        throw new NotSupportedException($"Method not allowed for sessionId: {sessionId}, port: {port} in {GetType()}");
    }

    /// <summary>
    /// UninitializedState overrides this; ActivatedState keeps the throwing default, so activating
    /// an already activated session is refused.
    /// </summary>
    public virtual Task<LegacyRemoteControlState?> ActivateAsync(ILegacyRemoteControlEventCallbackHandler legacyRemoteControlEventCallbackHandler)
    {
        throw new NotSupportedException($"Method not allowed for sessionId: {sessionId}, port: {port} in {GetType()}");
    }

    /// <summary>
    /// ActivatedState overrides this and returns an UninitializedState whether or not unsubscribing
    /// succeeded.
    /// </summary>
    public virtual Task<LegacyRemoteControlState?> DeactivateAsync()
    {
        throw new NotSupportedException($"Method not allowed for sessionId: {sessionId}, port: {port} in {GetType()}");
    }

    /// <summary>
    /// Allowed only where a subclass overrides it, as ActivatedState does; elsewhere the call is
    /// rejected.
    /// </summary>
    public virtual Task<StreamingStateInfo> GetStreamingStateAsync()
    {
        throw new NotSupportedException($"Method not allowed for sessionId: {sessionId}, port: {port} in {GetType()}");
    }
}
