namespace Syrora.MpHal.LegacyRemoteControlManager;

using System;
using System.Threading.Tasks;

/// <summary>
/// Interface for the LegacyRemoteControlManager class. 
/// This class provides a remote control interface for all legacy transports, currently LibComm, and is the implementation of the LegacyRemoteControl.manifest component.
/// </summary>
public interface ILegacyRemoteControlManager : IDisposable
{
    /// <summary>
    /// Occurs when the current program is changed.
    /// </summary>
    event EventHandler<ProgramChangedEventArgs> ProgramChangedEvent;

    /// <summary>
    /// Occurs when the volum setting or mute setting of the main volume control is changed.
    /// </summary>
    event EventHandler<VolumeChangedEventArgs> VolumeChangedEvent;

    /// <summary>
    /// Occurs when the available volume ranges for the primary volume, streaming volume and tinnitus volume are changed.
    /// </summary>
    event EventHandler<VolumeRangesChangedEventArgs> VolumeRangesChangedEvent;

    /// <summary>
    /// Occurs when the battery level, remaining lifespan or the battery threshold has changed.
    /// </summary>
    event EventHandler<BatteryInfoChangedEventArgs> BatteryInfoChangedEvent;

    /// <summary>
    /// Occurs when the tinnitus modulation settings are changed.
    /// </summary>
    event EventHandler<TinnitusModulationChangedEventArgs> TinnitusModulationChangedEvent;

    /// <summary>
    /// Occurs when the program info version is changed.
    /// </summary>
    event EventHandler<ProgramInfoVersionChangedEventArgs> ProgramInfoVersionChangedEvent;

    /// <summary>
    /// Occurs when the tinnitus band attenuation settings are changed.
    /// </summary>
    event EventHandler<TinnitusBandAttenuationChangedEventArgs> TinnitusBandAttenuationChangedEvent;

    /// <summary>
    /// Occurs when the streaming band gain settings are changed.
    /// </summary>
    event EventHandler<StreamingBandGainsChangedEventArgs> StreamingBandGainsChangedEvent;

    /// <summary>
    /// Occurs when the streaming state (just an enum for the type of streaming, and whether a source has been selected) is changed.
    /// </summary>
    event EventHandler<StreamingStateChangedEventArgs> StreamingStateChangedEvent;

    /// <summary>
    /// Occurs when the noise suppression boost is enabled or disabled.
    /// </summary>
    event EventHandler<NoiseSuppressionBoostChangedEventArgs> NoiseSuppressionBoostChangedEvent;

    /// <summary>
    /// Occurs when the hearing environment version 6 data is changed.
    /// </summary>
    event EventHandler<HearingEnvironmentVersion6ChangedEventArgs> HearingEnvironmentVersion6ChangedEvent;

    /// <summary>
    /// Occurs when the hearing environment version 7 data is changed.
    /// </summary>
    event EventHandler<HearingEnvironmentVersion7ChangedEventArgs> HearingEnvironmentVersion7ChangedEvent;

    /// <summary>
    /// Occurs when the hearing environment version 8 data is changed.
    /// </summary>
    event EventHandler<HearingEnvironmentVersion8ChangedEventArgs> HearingEnvironmentVersion8ChangedEvent;

    /// <summary>
    /// Determines whether the control channel is activated.
    /// </summary>
    /// <param name="sessionId"></param>
    /// <param name="port"></param>
    /// <returns></returns>
    Task<bool> IsActivatedAsync(string sessionId, string port);

    /// <summary>
    /// Activates the specified control channel.
    /// </summary>
    /// <param name="sessionId"></param>
    /// <param name="port"></param>
    /// <returns></returns>
    Task ActivateAsync(string sessionId, string port);

    /// <summary>
    /// Deactivates the specified control channel.
    /// </summary>
    /// <param name="sessionId"></param>
    /// <param name="port"></param>
    /// <returns></returns>
    Task DeactivateAsync(string sessionId, string port);

    /// <summary>
    /// Gets the currently selected program.
    /// </summary>
    /// <param name="sessionId"></param>
    /// <param name="port"></param>
    /// <returns></returns>
    Task<int> GetProgramAsync(string sessionId, string port);

    /// <summary>
    /// Gets all the available program infos.
    /// </summary>
    /// <param name="sessionId"></param>
    /// <param name="port"></param>
    /// <returns></returns>
    Task<ProgramInfo[]> GetProgramInfoAsync(string sessionId, string port);

    /// <summary>
    /// Gets the version number of the program info. This can be used to determine whether program infos cached in an external service need updating or not.
    /// </summary>
    /// <param name="sessionId"></param>
    /// <param name="port"></param>
    /// <returns></returns>
    Task<int> GetProgramInfoVersionAsync(string sessionId, string port);

    /// <summary>
    /// Gets the volume setting for the specified volume and its mute status.
    /// </summary>
    /// <param name="sessionId"></param>
    /// <param name="port"></param>
    /// <param name="volumeSource"></param>
    /// <returns></returns>
    Task<VolumeInfo> GetVolumeAsync(string sessionId, string port, VolumeSource volumeSource);

    /// <summary>
    /// Gets the available volume ranges for the primary volume, streaming volume and tinnitus volume.
    /// </summary>
    /// <param name="sessionId"></param>
    /// <param name="port"></param>
    /// <returns></returns>
    Task<VolumeRanges> GetVolumeRangesAsync(string sessionId, string port);

    /// <summary>
    /// Gets the battery info, i.e. the current battery level and remaining lifespan.
    /// </summary>
    /// <param name="sessionId"></param>
    /// <param name="port"></param>
    /// <returns></returns>
    Task<BatteryInfo> GetBatteryInfoAsync(string sessionId, string port);

    /// <summary>
    /// Gets the device usage info.
    /// </summary>
    /// <param name="sessionId"></param>
    /// <param name="port"></param>
    /// <returns></returns>
    Task<UsageInfo> GetUsageInfoAsync(string sessionId, string port);

    /// <summary>
    /// Gets the streaming band gain settings.
    /// </summary>
    /// <param name="sessionId"></param>
    /// <param name="port"></param>
    /// <returns></returns>
    Task<int[]> GetStreamingBandGainsAsync(string sessionId, string port);

    /// <summary>
    /// Selects the specified program.
    /// </summary>
    /// <param name="sessionId"></param>
    /// <param name="port"></param>
    /// <param name="programId"></param>
    /// <returns></returns>
    Task SetProgramAsync(string sessionId, string port, int programId);

    /// <summary>
    /// Sets the specified volume and mute status - main or tinniutus volume.
    /// </summary>
    /// <param name="sessionId"></param>
    /// <param name="port"></param>
    /// <param name="volume"></param>
    /// <param name="muted"></param>
    /// <param name="volumeSource"></param>
    /// <returns></returns>
    Task SetVolumeAsync(string sessionId, string port, int volume, bool muted, VolumeSource volumeSource);

    /// <summary>
    /// Gets the current tinnitus modulation settings - whether it is enabled and the modulation type.
    /// </summary>
    /// <param name="sessionId"></param>
    /// <param name="port"></param>
    /// <returns></returns>
    Task<TinnitusModulationInfo> GetTinnitusModulationAsync(string sessionId, string port);

    /// <summary>
    /// Sets the tinnitus modulation settings - whether it is enabled and the modulation type.
    /// </summary>
    /// <param name="sessionId"></param>
    /// <param name="port"></param>
    /// <param name="enabled"></param>
    /// <param name="modulationtype"></param>
    /// <returns></returns>
    Task SetTinnitusModulationAsync(string sessionId, string port, bool enabled, TinnitusModulationType modulationtype);

    /// <summary>
    /// Gets the tinnitus band attenuation settings.
    /// </summary>
    /// <param name="sessionId"></param>
    /// <param name="port"></param>
    /// <returns></returns>
    Task<int[]> GetTinnitusBandAttenuationAsync(string sessionId, string port);

    /// <summary>
    /// Sets the tinnitus volume band attentation, i.e. the tinnitus bands' "mute" setting.
    /// </summary>
    /// <param name="sessionId"></param>
    /// <param name="port"></param>
    /// <param name="bandAttenuation"></param>
    /// <returns></returns>
    Task SetTinnitusBandAttenuationAsync(string sessionId, string port, int[] bandAttenuation);

    /// <summary>
    /// Gets the current streaming state.
    /// </summary>
    /// <param name="sessionId"></param>
    /// <param name="port"></param>
    /// <returns></returns>
    Task<StreamingStateInfo> GetStreamingStateAsync(string sessionId, string port);

    /// <summary>
    /// Sets the streaming band gain settings.
    /// </summary>
    /// <param name="sessionId"></param>
    /// <param name="port"></param>
    /// <param name="bandGainsDb"></param>
    /// <returns></returns>
    Task SetStreamingBandGainsAsync(string sessionId, string port, int[] bandGainsDb);

    /// <summary>
    /// Selects a Streamer, i.e. streaming source - you specify which one to select with the device handle and the macs address.
    /// </summary>
    /// <param name="sessionId"></param>
    /// <param name="port"></param>
    /// <param name="deviceHandle"></param>
    /// <param name="macAddress"></param>
    /// <returns></returns>
    Task SelectStreamingDeviceAsync(string sessionId, string port, int deviceHandle, byte[] macAddress);

    /// <summary>
    /// Gets whether the noise suppression boost feature is enabled.
    /// </summary>
    /// <param name="sessionId"></param>
    /// <param name="port"></param>
    /// <returns></returns>
    Task<bool> GetNoiseSuppressionBoostAsync(string sessionId, string port);

    /// <summary>
    /// Enables or disables the noise suppression boost feature.
    /// </summary>
    /// <param name="sessionId"></param>
    /// <param name="port"></param>
    /// <param name="enabled"></param>
    /// <returns></returns>
    Task SetNoiseSuppressionBoostAsync(string sessionId, string port, bool enabled);

    // Sets the hearing environment update frequency. This is the rate at which the hearing environment update is performed by the hearing device.
    Task SetUpdateFrequencyAsync(string sessionId, string port, int updateFrequency);

    /// <summary>
    /// Determines whether the given session supports the specified feature.
    /// </summary>
    /// <param name="sessionId"></param>
    /// <param name="port"></param>
    /// <param name="feature"></param>
    /// <returns></returns>
    Task<bool> IsFeatureSupportedAsync(string sessionId, string port, LegacyRemoteControlFeatureType feature);
}
