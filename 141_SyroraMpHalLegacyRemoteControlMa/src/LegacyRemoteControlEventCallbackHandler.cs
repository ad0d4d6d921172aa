/*
 * Turns remote-control change notifications (battery, program, volume, streaming, tinnitus, noise
 * suppression, hearing environment) into .NET events that clients subscribe to. Each notification
 * method passes a closure to the external callback wrapper, keyed by port. The closure builds the
 * matching event-args object from the session id, port and payload, raises the event, and then
 * writes a debug line. Because both steps sit inside the closure, whatever scheduling or error
 * handling RaiseCallbacks applies covers the event and its log line together. The only state is
 * the two injected dependencies.
 */
using Syrora.MpHal.ChipService;
using Syrora.MpHal.HearingInstrumentCore.ExternalCallbacksWrapper;
using Syrora.MpHal.LegacyRemoteControlManager;
using System;
using System.Linq;
using Syrora.MpHal.LoggingInterface;
using static System.FormattableString;

namespace Syrora.MpHal.LegacyRemoteControlManager
{
    /// <summary>
    /// Each public notification method feeds exactly one event. The three HearingEnvironmentChanged
    /// overloads each feed their own version-specific event.
    /// </summary>
    internal class LegacyRemoteControlEventCallbackHandler : ILegacyRemoteControlEventCallbackHandler
    {
        /// <summary>
        /// Required, because every notification method routes through it. The constructor rejects
        /// null.
        /// </summary>
        private readonly IExternalCallbackWrapper externalCallbackWrapper;
        /// <summary>
        /// Optional: the constructor accepts null, and every log call uses ?. so a missing logger
        /// just skips logging.
        /// </summary>
        private readonly ILogger logger;

        /// <summary>
        /// Fails fast on a null wrapper instead of failing later in the first notification.
        /// </summary>
        public LegacyRemoteControlEventCallbackHandler(IExternalCallbackWrapper externalCallbackWrapper, ILogger logger)
        {
            this.externalCallbackWrapper = externalCallbackWrapper ?? throw new ArgumentNullException(nameof(externalCallbackWrapper));
            this.logger = logger;
        }

        /// <summary>
        /// If an event has no subscribers, the ?.Invoke calls skip it entirely, and the event-args
        /// argument is not even constructed.
        /// </summary>
        public event EventHandler<ProgramChangedEventArgs> ProgramChangedEvent;
        public event EventHandler<VolumeChangedEventArgs> VolumeChangedEvent;
        public event EventHandler<VolumeRangesChangedEventArgs> VolumeRangesChangedEvent;
        public event EventHandler<BatteryInfoChangedEventArgs> BatteryInfoChangedEvent;
        public event EventHandler<TinnitusModulationChangedEventArgs> TinnitusModulationChangedEvent;
        public event EventHandler<ProgramInfoVersionChangedEventArgs> ProgramInfoVersionChangedEvent;
        public event EventHandler<TinnitusBandAttenuationChangedEventArgs> TinnitusBandAttenuationChangedEvent;
        public event EventHandler<StreamingBandGainsChangedEventArgs> StreamingBandGainsChangedEvent;
        public event EventHandler<StreamingStateChangedEventArgs> StreamingStateChangedEvent;
        public event EventHandler<NoiseSuppressionBoostChangedEventArgs> NoiseSuppressionBoostChangedEvent;
        public event EventHandler<HearingEnvironmentVersion6ChangedEventArgs> HearingEnvironmentVersion6ChangedEvent;
        public event EventHandler<HearingEnvironmentVersion7ChangedEventArgs> HearingEnvironmentVersion7ChangedEvent;
        public event EventHandler<HearingEnvironmentVersion8ChangedEventArgs> HearingEnvironmentVersion8ChangedEvent;

        public void BatteryInfoChanged(string sessionId, string port, BatteryInfo info)
        {
            // The closure captures sessionId, port and info, so they are read when the wrapper
            // runs it, not when this method returns.
            externalCallbackWrapper.RaiseCallbacks(port, () =>
            {
                // The event is raised before logging, so the "sent to client" line is written only
                // if every handler returns without throwing.
                BatteryInfoChangedEvent?.Invoke(this, new BatteryInfoChangedEventArgs(sessionId, port, info));
                // The lambda overload lets the logger skip building the message when debug output
                // is off. Invariant formats the numbers culture-independently.
                logger?.Debug(() => Invariant($"BatteryInfoChanged sent to client at sessionId: {sessionId}, port: {port}, battery into: (level: {info.Level}, threshold: {info.Threshold}, lifespan: {info.LifeSpan})"));
            });
        }

        public void ProgramChanged(string sessionId, string port, int programId)
        {
            externalCallbackWrapper.RaiseCallbacks(port, () =>
            {
                // programId is forwarded unchanged, and the log labels it as the program index.
                ProgramChangedEvent?.Invoke(this, new ProgramChangedEventArgs(sessionId, port, programId));
                logger?.Debug(() => Invariant($"ProgramChanged sent to client at sessionId: {sessionId}, port: {port}, program index: {programId}"));
            });
        }

        public void ProgramInfoVersionChanged(string sessionId, string port, int versionNumber)
        {
            externalCallbackWrapper.RaiseCallbacks(port, () =>
            {
                // The version number is passed through as given. No comparison with earlier
                // versions happens here.
                ProgramInfoVersionChangedEvent?.Invoke(this, new ProgramInfoVersionChangedEventArgs(sessionId, port, versionNumber));
                logger?.Debug(() => Invariant($"ProgramInfoVersionChanged sent to client at sessionId: {sessionId}, port: {port}, program versionNumber: {versionNumber}"));
            });
        }

        public void StreamingBandGainsChanged(string sessionId, string port, int[] bandGainsDb)
        {
            externalCallbackWrapper.RaiseCallbacks(port, () =>
            {
                StreamingBandGainsChangedEvent?.Invoke(this, new StreamingBandGainsChangedEventArgs(sessionId, port, bandGainsDb));
                // String.Join lists the gains comma-separated in brackets; for example, {3, -2, 0}
                // logs as [3,-2,0], and an empty array logs as [].
                logger?.Debug(() => Invariant($"StreamingBandGainsChanged sent to client at sessionId: {sessionId}, port: {port}, band Gains Db: [{String.Join(",", bandGainsDb)}]"));
            });
        }

        public void StreamingStateChanged(string sessionId, string port, StreamingStateInfo streamingState)
        {
            externalCallbackWrapper.RaiseCallbacks(port, () =>
            {
                // The whole StreamingStateInfo object goes to subscribers. The log below copies
                // out only six of its properties.
                StreamingStateChangedEvent?.Invoke(this, new StreamingStateChangedEventArgs(sessionId, port, streamingState));
                logger?.Debug(() => Invariant($"StreamingStateChanged sent to client at sessionId: {sessionId}, port: {port}, streaming state info: (state: {streamingState.StreamingState}, appId: {streamingState.AppId}, last TVA address: {streamingState.LastUsedTvaBluetoothAddress}, last TVA handle: {streamingState.LastUsedTvaSourceHandle}, mic allowed: {streamingState.RemoteMicAllowed}, mic requested: {streamingState.RemoteMicRequested} )"));
            });
        }

        public void NoiseSuppressionBoostChanged(string sessionId, string port, bool enabled)
        {
            externalCallbackWrapper.RaiseCallbacks(port, () =>
            {
                // Only the flag is forwarded. Repeated notifications with the same value raise the
                // event again.
                NoiseSuppressionBoostChangedEvent?.Invoke(this, new NoiseSuppressionBoostChangedEventArgs(sessionId, port, enabled));
                logger?.Debug(() => Invariant($"NoiseSuppressionBoostChanged sent to client at sessionId: {sessionId}, port: {port}, enabled: {enabled}"));
            });
        }

        /// <summary>
        /// The compiler picks among the three overloads from the static type of the environment
        /// argument. Each raises a different event, so subscribers must listen to the version they
        /// expect.
        /// </summary>
        public void HearingEnvironmentChanged(string sessionId, string port, HearingEnvironmentInfoVersion6 environment)
        {
            externalCallbackWrapper.RaiseCallbacks(port, () =>
            {
                HearingEnvironmentVersion6ChangedEvent?.Invoke(this, new HearingEnvironmentVersion6ChangedEventArgs(sessionId, port, environment));
                // Unlike the other notifications, the environment payload is not written to the
                // log, only the session and port.
                logger?.Debug(() => Invariant($"HearingEnvironmentChanged sent to client at sessionId: {sessionId}, port: {port}"));
            });
        }

        public void HearingEnvironmentChanged(string sessionId, string port, HearingEnvironmentInfoVersion7 environment)
        {
            externalCallbackWrapper.RaiseCallbacks(port, () =>
            {
                // Version 7 counterpart. It uses the same log text as the other versions, so the
                // log alone does not show which version fired.
                HearingEnvironmentVersion7ChangedEvent?.Invoke(this, new HearingEnvironmentVersion7ChangedEventArgs(sessionId, port, environment));
                logger?.Debug(() => Invariant($"HearingEnvironmentChanged sent to client at sessionId: {sessionId}, port: {port}"));
            });
        }
        public void HearingEnvironmentChanged(string sessionId, string port, HearingEnvironmentInfoVersion8 environment)
        {
            externalCallbackWrapper.RaiseCallbacks(port, () =>
            {
                // Version 8 counterpart. It has the same flow, with its own event-args type.
                HearingEnvironmentVersion8ChangedEvent?.Invoke(this, new HearingEnvironmentVersion8ChangedEventArgs(sessionId, port, environment));
                logger?.Debug(() => Invariant($"HearingEnvironmentChanged sent to client at sessionId: {sessionId}, port: {port}"));
            });
        }

        public void TinnitusBandAttenuationChanged(string sessionId, string port, int[] bandAttenuation)
        {
            externalCallbackWrapper.RaiseCallbacks(port, () =>
            {
                TinnitusBandAttenuationChangedEvent?.Invoke(this, new TinnitusBandAttenuationChangedEventArgs(sessionId, port, bandAttenuation));
                // The attenuation array is logged in the same bracketed, comma-joined form as the
                // streaming band gains.
                logger?.Debug(() => Invariant($"TinnitusBandAttenuationChanged sent to client at sessionId: {sessionId}, port: {port}, tinnitus band attenuation: [{String.Join(",", bandAttenuation)}]"));
            });
        }

        public void TinnitusModulationChanged(string sessionId, string port, TinnitusModulationInfo modulationInfo)
        {
            externalCallbackWrapper.RaiseCallbacks(port, () =>
            {
                TinnitusModulationChangedEvent?.Invoke(this, new TinnitusModulationChangedEventArgs(sessionId, port, modulationInfo));
                // Logs both the modulation type and the enabled flag, so a change to either one
                // appears in the debug line.
                logger?.Debug(() => Invariant($"TinnitusModulationChanged sent to client at sessionId: {sessionId}, port: {port}, tinnitus modulation: (type: {modulationInfo.TinnitusModulationType}, enabled: {modulationInfo.Enabled})"));
            });
        }

        public void VolumeChanged(string sessionId, string port, VolumeInfo volume)
        {
            externalCallbackWrapper.RaiseCallbacks(port, () =>
            {
                // The whole VolumeInfo goes to subscribers. The log shows its source, muted flag
                // and value.
                VolumeChangedEvent?.Invoke(this, new VolumeChangedEventArgs(sessionId, port, volume));
                logger?.Debug(() => Invariant($"VolumeChanged sent to client at sessionId: {sessionId}, port: {port}, volume: (source: {volume.Source}, muted: {volume.Muted}, value: {volume.Volume})"));
            });
        }

        public void VolumeRangesChanged(string sessionId, string port, VolumeRanges ranges)
        {
            externalCallbackWrapper.RaiseCallbacks(port, () =>
            {
                VolumeRangesChangedEvent?.Invoke(this, new VolumeRangesChangedEventArgs(sessionId, port, ranges));
                // Three min/max pairs are logged: general, streaming and tinnitus. The subscribers
                // receive the same VolumeRanges instance.
                logger?.Debug(() => Invariant($"VolumeRangesChanged sent to client at sessionId: {sessionId}, port: {port}, volume: (min: {ranges.MinVolume}, max: {ranges.MaxVolume}), streaming: (min: {ranges.StreamingMinVolume}, max: {ranges.StreamingMaxVolume}), tinnitus: (min: {ranges.TinnitusMinVolume}, max: {ranges.TinnitusMaxVolume})"));
            });
        }
    }
}
