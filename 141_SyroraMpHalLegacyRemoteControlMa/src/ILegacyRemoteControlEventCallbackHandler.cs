using System;
using Syrora.MpHal.ChipService;

namespace Syrora.MpHal.LegacyRemoteControlManager;

/// <summary>
/// The interface that defines the methods to handle callbacks for streaming and volume events.
/// </summary>
public interface ILegacyRemoteControlEventCallbackHandler
{
    /// <summary>
    /// Event raised when the program has changed in the hearing aid.
    /// </summary>
    event EventHandler<ProgramChangedEventArgs> ProgramChangedEvent;

    /// <summary>
    /// Event raised when the volume has changed in the hearing aid.
    /// </summary>
    event EventHandler<VolumeChangedEventArgs> VolumeChangedEvent;

    /// <summary>
    /// Event raised when the volume ranges have changed in the hearing aid.
    /// </summary>
    event EventHandler<VolumeRangesChangedEventArgs> VolumeRangesChangedEvent;

    /// <summary>
    /// Event raised when the battery state changed.
    /// </summary>
    event EventHandler<BatteryInfoChangedEventArgs> BatteryInfoChangedEvent;

    /// <summary>
    /// The event invoked when the tinnitus modulation has changed.
    /// </summary>
    event EventHandler<TinnitusModulationChangedEventArgs> TinnitusModulationChangedEvent;

    /// <summary>
    /// The event invoked when the program info V1 version has changed.
    /// </summary>
    event EventHandler<ProgramInfoVersionChangedEventArgs> ProgramInfoVersionChangedEvent;

    /// <summary>
    /// Event raised when the tinnitus band attenuation has changed.
    /// </summary>
    event EventHandler<TinnitusBandAttenuationChangedEventArgs> TinnitusBandAttenuationChangedEvent;

    /// <summary>
    /// Event raised when the streaming band gains have changed.
    /// </summary>
    event EventHandler<StreamingBandGainsChangedEventArgs> StreamingBandGainsChangedEvent;

    /// <summary>
    /// Event raised when the streaming state has changed.
    /// </summary>
    event EventHandler<StreamingStateChangedEventArgs> StreamingStateChangedEvent;

    /// <summary>
    /// Event raised when the noise suppression boost has changed.
    /// </summary>
    event EventHandler<NoiseSuppressionBoostChangedEventArgs> NoiseSuppressionBoostChangedEvent;

    /// <summary>
    /// Event raised when the hearing environment characteristic version 6 has changed.
    /// </summary>
    event EventHandler<HearingEnvironmentVersion6ChangedEventArgs> HearingEnvironmentVersion6ChangedEvent;

    /// <summary>
    /// Event raised when the hearing environment characteristic version 7 has changed.
    /// </summary>
    event EventHandler<HearingEnvironmentVersion7ChangedEventArgs> HearingEnvironmentVersion7ChangedEvent;

    /// <summary>
    /// Event raised when the hearing environment characteristic version 8 has changed.
    /// </summary>
    event EventHandler<HearingEnvironmentVersion8ChangedEventArgs> HearingEnvironmentVersion8ChangedEvent;

    /// <summary>
    /// The method that raises the ProgramChanged event.
    /// The event arguments are passed to it from within the method.
    /// </summary>
    /// <param name="sessionId">The session id.</param>
    /// <param name="port">The port.</param>
    /// <param name="programId">The new program.</param>
    void ProgramChanged(string sessionId, string port, int programId);

    /// <summary>
    /// The method that raises the VolumeChanged event.
    /// The event arguments are passed to it from within the method.
    /// </summary>
    /// <param name="sessionId">The session id.</param>
    /// <param name="port">The port.</param>
    /// <param name="volume">The new volume.</param>
    void VolumeChanged(string sessionId, string port, VolumeInfo volume);

    /// <summary>
    /// The method that raises the VolumeRangesChanged event.
    /// The event arguments are passed to it from within the method.
    /// </summary>
    /// <param name="sessionId">The session id.</param>
    /// <param name="port">The port.</param>
    /// <param name="ranges">The volume ranges.</param>
    void VolumeRangesChanged(string sessionId, string port, VolumeRanges ranges);

    /// <summary>
    /// The method that raises the BatteryInfoChanged event.
    /// The event arguments are passed to it from within the method.
    /// </summary>
    /// <param name="sessionId">The id of the session that is involved.</param>
    /// <param name="port">The port to use.</param>
    /// <param name="info">Battery state received from the DTS API.</param>
    void BatteryInfoChanged(string sessionId, string port, BatteryInfo info);

    /// <summary>
    /// The method that raises the event TinnitusModulationChanged.
    /// The event arguments are passed to it from within the method.
    /// </summary>
    /// <param name="sessionId">The session id.</param>
    /// <param name="port">The port.</param>
    /// <param name="modulationInfo">The current tinnitus modulation info.</param>
    void TinnitusModulationChanged(string sessionId, string port, TinnitusModulationInfo modulationInfo);

    /// <summary>
    /// The method that raises the event ProgramInfoVersionChanged.
    /// The event arguments are passed to it from within the method.
    /// </summary>
    /// <param name="sessionId">The session id.</param>
    /// <param name="port">The port.</param>
    /// <param name="versionNumber">The new version number of the program list.</param>
    void ProgramInfoVersionChanged(string sessionId, string port, int versionNumber);

    /// <summary>
    /// The method that raises the event TinnitusBandAttenuationChanged.
    /// The event arguments are passed to it from within the method.
    /// </summary>
    /// <param name="sessionId">The session id.</param>
    /// <param name="port">The port.</param>
    /// <param name="bandAttenuation">The current band attenuation.</param>
    void TinnitusBandAttenuationChanged(string sessionId, string port, int[] bandAttenuation);

    /// <summary>
    /// The method that raises the event StreamingBandGainsChanged.
    /// The event arguments are passed to it from within the method.
    /// </summary>
    /// <param name="sessionId">The session id.</param>
    /// <param name="port">The port.</param>
    /// <param name="bandGainsDb">The current band gain.</param>
    void StreamingBandGainsChanged(string sessionId, string port, int[] bandGainsDb);

    /// <summary>
    /// The method that raises the StreamingStateChanged event.
    /// The event arguments are passed to it from within the method.
    /// </summary>
    /// <param name="sessionId">The session id.</param>
    /// <param name="port">The port.</param>
    /// <param name="streamingState">The streaming state.</param>
    void StreamingStateChanged(string sessionId, string port, StreamingStateInfo streamingState);

    /// <summary>
    /// The method that raises the NoiseSuppressionBoostChanged event.
    /// The event arguments are passed to it from within the method.
    /// </summary>
    /// <param name="sessionId">The session id.</param>
    /// <param name="port">The port.</param>
    /// <param name="enabled">The noise suppression boost enabled state.</param>
    void NoiseSuppressionBoostChanged(string sessionId, string port, bool enabled);

    /// <summary>
    /// The method that raise the event HearingEnvironmentVersion6ChangedEvent.
    /// </summary>
    /// <param name="sessionId">The session id.</param>
    /// <param name="port">The port.</param>
    /// <param name="environment">the current hearing environment.</param>
    void HearingEnvironmentChanged(string sessionId, string port, HearingEnvironmentInfoVersion6 environment);

    /// <summary>
    /// The method that raise the event HearingEnvironmentVersion7ChangedEvent.
    /// </summary>
    /// <param name="sessionId">The session id.</param>
    /// <param name="port">The port.</param>
    /// <param name="environment">the current hearing environment.</param>
    void HearingEnvironmentChanged(string sessionId, string port, HearingEnvironmentInfoVersion7 environment);
    
    /// <summary>
    /// The method that raise the event HearingEnvironmentVersion8ChangedEvent.
    /// </summary>
    /// <param name="sessionId">The session id.</param>
    /// <param name="port">The port.</param>
    /// <param name="environment">the current hearing environment.</param>
    void HearingEnvironmentChanged(string sessionId, string port, HearingEnvironmentInfoVersion8 environment);
}
