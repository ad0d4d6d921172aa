using System.Threading.Tasks;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.LegacyRemoteControlManager;

namespace Syrora.MpHal.LegacyRemoteControlManager;

/// <summary>
/// An interface for the GALMERIA_HI Service client
/// </summary>
internal interface IGalmeriaHiServiceClient
{
    /// <summary>
    /// Sets the current volume in the remote.
    /// </summary>
    /// <param name="sessionId">The session id.</param>
    /// <param name="port">The port.</param>
    /// <param name="volume">The new volume to set.</param>
    /// <param name="volumeMuted">The new muted state.</param>
    /// <param name="source">The source that modifies the volume.</param>
    /// <returns>Task to set the new volume.</returns>
    Task SetVolumeAsync(string sessionId, string port, int volume, bool volumeMuted, VolumeSource source);

    /// <summary>
    /// Gets the current volume.
    /// </summary>
    /// <param name="sessionId">The session id.</param>
    /// <param name="port">The port.</param>
    /// <param name="volumeSource">Which source to read value from (eg. the source in the remote, or currently active volume source).</param>
    /// <returns>The volume wrapped in a VolumeInfo object.</returns>
    Task<VolumeInfo> GetVolumeAsync(string sessionId, string port, VolumeSource volumeSource);

    /// <summary>
    /// Gets the volume ranges from the hearing instrument.
    /// </summary>
    /// <param name="sessionId">The session id.</param>
    /// <param name="port">The port.</param>
    /// <returns>The volume ranges.</returns>
    Task<VolumeRanges> GetVolumeRangesAsync(string sessionId, string port);

    /// <summary>
    /// Sets the program in the remote.
    /// </summary>
    /// <param name="sessionId">The session id.</param>
    /// <param name="port">The port.</param>
    /// <param name="programId">The new program index to set.</param>
    /// <returns>Task to set the new program.</returns>
    Task SetProgramAsync(string sessionId, string port, int programId);

    /// <summary>
    /// Gets the current program.
    /// </summary>
    /// <param name="sessionId">The session id.</param>
    /// <param name="port">The port.</param>
    /// <returns>The current program index.</returns>
    Task<int> GetProgramAsync(string sessionId, string port);

    /// <summary>
    /// Get the program info from hearing instrument
    /// </summary>
    /// <param name="sessionId">The session id.</param>
    /// <param name="port">The port.</param>
    /// <returns>The program info.</returns>
    Task<ProgramInfo[]> GetProgramInfoAsync(string sessionId, string port);

    /// <summary>
    /// Gets the program info version.
    /// </summary>
    /// <param name="sessionId">The session id.</param>
    /// <param name="port">The port.</param>
    /// <returns>The version number of the characteristic.</returns>
    Task<int> GetProgramInfoVersionAsync(string sessionId, string port);

    /// <summary>
    /// Get UsageInfo from characteristic DTS_ADV_LI_USAGE_INFO.
    /// </summary>
    /// <param name="sessionId">The session id.</param>
    /// <param name="port">The port.</param>
    /// <returns>UsageInfo</returns>
    Task<UsageInfo> GetUsageInfoAsync(string sessionId, string port);

    /// <summary>
    /// Gets the <see cref="BatteryInfo"/>.
    /// </summary>
    /// <param name="sessionId">The session id.</param>
    /// <param name="port">The port.</param>
    Task<BatteryInfo> GetBatteryInfoAsync(string sessionId, string port);

    /// <summary>
    /// Get the tinnitus modulation info.
    /// </summary>
    /// <param name="sessionId">The session id.</param>
    /// <param name="port">The port.</param>
    /// <returns>The current tinnitus modulation info.</returns>
    Task<TinnitusModulationInfo> GetTinnitusModulationAsync(string sessionId, string port);

    /// <summary>
    /// Set the tinnitus modulation info.
    /// </summary>
    /// <param name="sessionId">The session id.</param>
    /// <param name="port">The port.</param>
    /// <param name="isEnabled">True if tinnitus modulation is enabled.</param>
    /// <param name="tinnitusModulationType">the tinnitus modulation type.</param>
    /// <returns>Task to set the tinnitus modulation.</returns>
    Task SetTinnitusModulationAsync(string sessionId, string port, bool isEnabled, TinnitusModulationType tinnitusModulationType);

    /// <summary>
    /// Get the tinnitus band attenuation info.
    /// </summary>
    /// <param name="sessionId">The session id.</param>
    /// <param name="port">The port to use.</param>
    /// <returns>The band attenuation value.</returns>
    Task<int[]> GetTinnitusBandAttenuationAsync(string sessionId, string port);

    /// <summary>
    /// Set the tinnitus band attenuation info.
    /// </summary>
    /// <param name="sessionId">The session id.</param>
    /// <param name="port">The port to use.</param>
    /// <param name="bandAttenuation">The band attenuation value.</param>
    /// <returns>Task to Set tinnitus band attenuation.</returns>
    Task SetTinnitusBandAttenuationAsync(string sessionId, string port, int[] bandAttenuation);

    /// <summary>
    /// Get the noise suppression boost enabled value.
    /// </summary>
    /// <param name="sessionId">The session id.</param>
    /// <param name="port">The port to use.</param>
    /// <returns>true if noise suppression boost is enabled, otherwise false.</returns>
    Task<bool> GetNoiseSuppressionBoostAsync(string sessionId, string port);
    
    /// <summary>
    /// Set the noise suppression boost enabled.
    /// </summary>
    /// <param name="sessionId">The session id.</param>
    /// <param name="port">The port to use.</param>
    /// <param name="enableBoost">The boost enable value.</param>
    /// <returns>Task to set noise suppression boost enabled.</returns>
    Task SetNoiseSuppressionBoostAsync(string sessionId, string port, bool enableBoost);

    /// <summary>
    /// Set the streaming band gains.
    /// </summary>
    /// <param name="sessionId">The session id.</param>
    /// <param name="port">The port to use.</param>
    /// <param name="bandGainsDb">The streaming band gains to be set.</param>
    /// <returns>Task to set streaming band gains.</returns>
    Task SetStreamingBandGainsAsync(string sessionId, string port, int[] bandGainsDb);

    /// <summary>
    /// Selects the streaming device.
    /// </summary>
    /// <param name="sessionId">The session id.</param>
    /// <param name="port">The port.</param>
    /// <param name="deviceHandle">The device handle.</param>
    /// <param name="macAddress">The mac address.</param>
    /// <returns>Task to select the streaming device.</returns>
    Task SelectStreamingDeviceAsync(string sessionId, string port, int deviceHandle, byte[] macAddress);

    /// <summary>
    /// Get the streaming band gains.
    /// </summary>
    /// <param name="sessionId">The session id.</param>
    /// <param name="port">The port to use.</param>
    /// <returns>The streaming band gains.</returns>
    Task<int[]> GetStreamingBandGainsAsync(string sessionId, string port);

    /// <summary>
    /// Set the update frequency at which we request updates from the HI.
    /// </summary>
    /// <param name="sessionId">The session id.</param>
    /// <param name="port">The port to use.</param>
    /// <param name="updateFrequency">Update frequency (milli seconds).</param>
    /// <returns>Task to Set update frequency.</returns>
    Task SetUpdateFrequencyAsync(string sessionId, string port, int updateFrequency);

    /// <summary>
    /// Subscribes to event handler.
    /// </summary>
    /// <param name="sessionId">The session id.</param>
    /// <param name="port">The port.</param>
    /// <param name="legacyRemoteControlEventCallbackHandler">The event callback handler.</param>
    /// <returns>Task to subscribe to event handler.</returns>
    Task SubscribeAsync(string sessionId, string port, ILegacyRemoteControlEventCallbackHandler legacyRemoteControlEventCallbackHandler);

    /// <summary>
    /// Un-subscribes to event handler.
    /// </summary>
    /// <param name="sessionId">The session id.</param>
    /// <param name="port">The port.</param>
    /// <returns>Task to unsubscribe from event handler.</returns>
    Task UnsubscribeAsync(string sessionId, string port);

    /// <summary>
    /// Checks if the battery info characteristic is supported by the service.
    /// </summary>
    /// <param name="sessionId">The session id.</param>
    /// <param name="port">The port.</param>
    /// <returns>True if the battery info characteristic is supported. Otherwise false.</returns>
    bool IsBatteryInfoCharacteristicSupported(string sessionId, string port);

    /// <summary>
    /// Gets where the streaming equalizer settings is supported.
    /// </summary>
    /// <param name="sessionId">The session id.</param>
    /// <param name="port">The port.</param>
    /// <returns>True if the streaming equalizer is supported. Otherwise false.</returns>
    Task<bool> IsStreamingEqualizerSettingsSupportedAsync(string sessionId, string port);

    /// <summary>
    /// Gets whether Tinnitus equalizer settings are supported.
    /// </summary>
    /// <param name="sessionId">The session id.</param>
    /// <param name="port">The port.</param>
    /// <returns>True if Tinnitus Equalizer Settings are supported. Otherwise false.</returns>
    Task<bool> IsTinnitusEqualizerSettingsSupportedAsync(string sessionId, string port);

    /// <summary>
    /// Gets whether noise suppression boost is supported.
    /// </summary>
    /// <param name="sessionId">The session id.</param>
    /// <param name="port">The port.</param>
    /// <returns>True if noise suppression boost is supported. Otherwise false.</returns>
    Task<bool> IsNoiseSuppressionBoostSupportedAsync(string sessionId, string port);

    /// <summary>
    /// Gets the streaming state.
    /// </summary>
    /// <param name="sessionId">The session id.</param>
    /// <param name="port">The port.</param>
    /// <returns>The streaming state.</returns>
    Task<StreamingStateInfo> GetStreamingStateAsync(string sessionId, string port);
}
