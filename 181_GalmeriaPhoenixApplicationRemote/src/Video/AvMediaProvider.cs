/*
 * Reports the machine's active audio playback endpoints and its default communications output
 * through NAudio's Core Audio wrappers. It also reads a semicolon-separated list of disabled sound
 * devices from app settings and reads the background-blur preference. Each audio query creates and
 * disposes its own MMDeviceEnumerator, so no device state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;
using NAudio.CoreAudioApi;

namespace Galmeria.Phoenix.Application.RemoteAssistance.Video
{
    [Export(typeof(IAvMediaProvider), IsSingleton = true)]
    public class AvMediaProvider : IAvMediaProvider, ILoggable
    {
        /// <summary>
        /// Key in the application configuration's appSettings whose value lists device entries
        /// separated by semicolons.
        /// </summary>
        private const string DisabledSoundDevicesConfigKey = "DisabledSoundDevices";

        private readonly Lazy<IPreferenceManager> preferenceManager;
        /// <summary>
        /// Optional import; when the container supplies none the field stays null and Logging
        /// returns null.
        /// </summary>
        private readonly Lazy<ILogging<AvMediaProvider>> logging;

        /// <summary>
        /// Logging utility
        /// </summary>
        public ILogging Logging => logging?.Value;

        #region Constructors

        [ImportingConstructor]
        public AvMediaProvider(Lazy<IPreferenceManager> preferenceManager, [Instance(IsOptional = true)] Lazy<ILogging<AvMediaProvider>> logging = null)
        {
            this.preferenceManager = preferenceManager;
            this.logging = logging;
        }

        #endregion Constructors

        public Dictionary<string, string> GetSystemAudioOutputDevices()
        {
            var devices = new Dictionary<string, string>();

            using var enumerator = new MMDeviceEnumerator();
            // Only render (playback) endpoints in the Active state are listed, so disabled,
            // unplugged or not-present devices are left out. The result maps endpoint ID to
            // friendly name, and Add throws ArgumentException if an ID arrives twice.
            foreach (var wasapi in enumerator.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active))
            {
                devices.Add(wasapi.ID, wasapi.FriendlyName);
            }

            return devices;
        }

        public bool IsDefaultAudioCommunicationDeviceSet()
        {
            using var enumerator = new MMDeviceEnumerator();
            return enumerator.HasDefaultAudioEndpoint(DataFlow.Render, Role.Communications);
        }

        /// <summary>
        /// Reads the same preference key that AvMediaSelection.VideoBackgroundBlurEnabled reads and
        /// writes, so both report the same stored value.
        /// </summary>
        public bool IsVideoBackgroundBlurEnabled => (bool)preferenceManager.Value.GetPreference(RemoteAssistanceConstants.FullPathVideoBackgroundBlurEnabled, typeof(bool));

        public List<string> GetBlackListedAudioDevices()
        {
            var devices = ConfigurationManager.AppSettings[DisabledSoundDevicesConfigKey];
            // A missing key or an empty value gives an empty list rather than a list holding one
            // empty entry.
            if (string.IsNullOrEmpty(devices))
            {
                return [];
            }

            // Split keeps empty and untrimmed pieces: "A;;B " gives "A", "" and "B ".
            return devices.Split(';').ToList();
        }

        public (string DeviceId, string DeviceName) GetDefaultAudioCommunicationDevice()
        {
            using var enumerator = new MMDeviceEnumerator();
            // The enumerator and the MMDevice are both disposed on return, and only the ID and
            // name strings leave the method. IsDefaultAudioCommunicationDeviceSet tests the same
            // render/communications pair without fetching the device.
            using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Communications);
            return (device.ID, device.FriendlyName);
        }
    }
}
