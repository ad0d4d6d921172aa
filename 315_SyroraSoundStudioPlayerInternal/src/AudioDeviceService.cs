/*
 * Keeps a live list of audio output devices and tracks which one is the default and which is
 * current. The list is built once at construction, either from XAudio2 2.7 device indices or from
 * Core Audio render endpoints. Afterwards, Core Audio notifications add, remove and update entries
 * and raise the matching events. Entries use the device index (2.7) or the endpoint's device path
 * as InternalId, and channel counts come from opening a temporary mastering voice. Writes to the
 * shared collection happen under devicesLock, and state changes for known devices run on a
 * background task because they may retry for a device path.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CSCore;
using CSCore.CoreAudioAPI;
using CSCore.XAudio2;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.Player.Internal
{
    [Component(Lifecycle.Singleton, Ownership.Internal)]
    sealed class AudioDeviceService : IAudioDeviceService, IDisposable
    {
        private static readonly Logger<AudioDeviceService> Log = new NLogLogger<AudioDeviceService>();
        private readonly XAudio2 audio;

        /// <summary>
        /// Assigned only by ChangeCurrentDevice, and cleared on Dispose.
        /// </summary>
        private IAudioDevice currentDevice;
        private MMNotificationClient deviceNotifications;
        /// <summary>
        /// The same instance is exposed as Devices, so later additions and removals are visible
        /// through that enumerable.
        /// </summary>
        private ObservableCollection<IAudioDevice> devices;
        private readonly object devicesLock = new object();

        /// <summary>
        /// Endpoints are listed before notifications are hooked, so no handler ever sees a null
        /// device list.
        /// </summary>
        public AudioDeviceService()
        {
            this.audio = XAudio2.CreateXAudio2();
            this.DefaultDevice = null;
            InitializeEndpoints();
            InitializeDeviceNotificationXAudio28();
        }

        public event EventHandler CurrentDeviceChanged;
        public event EventHandler CurrentDeviceDisconnected;
        public event EventHandler DevicesChanged;
        public event EventHandler DefaultDeviceChanged;

        public IAudioDevice CurrentDevice
        {
            get => currentDevice;
            set
            {
                // Comparison is by reference. Setting null looks up a null id, which matches
                // nothing and throws.
                if (currentDevice != value)
                {
                    Log.Debug($"CurrentDevice Changed from {currentDevice?.DeviceName} to {value?.DeviceName}");
                    ChangeCurrentDevice(value?.DeviceId);
                }
            }
        }

        public IAudioDevice DefaultDevice { get; private set; }

        public System.Collections.Generic.IEnumerable<IAudioDevice> Devices { get; private set; }

        public System.Collections.Generic.IEnumerable<IAudioDevice> ActiveDevices =>
            this.Devices.Where(x => x.IsActive);

        public void Dispose()
        {
            FinalizeDeviceNotificationXAudio28();
            this.audio.Dispose();
            this.currentDevice = null;
        }

        /// <summary>
        /// Accepts only an active device with the given id. The field receives the lookup result
        /// before the check, so when nothing matches it is left null and InvalidOperationException
        /// follows. CurrentDeviceChanged fires only on success and carries the new device.
        /// </summary>
        private void ChangeCurrentDevice(string id)
        {
            lock (devicesLock)
            {
                currentDevice = this.devices.FirstOrDefault(d => d.IsActive && d.DeviceId == id);
            }
            if (currentDevice == null)
            {
                throw new InvalidOperationException($"Switching to non-existent or inactive device {id}");
            }

            CurrentDeviceChanged?.Invoke(this, new EventArgs<IAudioDevice>(currentDevice));
        }

        /// <summary>
        /// Subscribes to Core Audio endpoint notifications; FinalizeDeviceNotificationXAudio28
        /// removes each handler before disposing the client.
        /// </summary>
        private void InitializeDeviceNotificationXAudio28()
        {
            this.deviceNotifications = new MMNotificationClient();
            this.deviceNotifications.DeviceAdded += OnDeviceAdded;
            this.deviceNotifications.DeviceRemoved += OnDeviceRemoved;
            this.deviceNotifications.DeviceStateChanged += OnDeviceStateChanged;
            this.deviceNotifications.DefaultDeviceChanged += OnDefaultDeviceChanged;
        }

        private void FinalizeDeviceNotificationXAudio28()
        {
            if (this.deviceNotifications != null)
            {
                this.deviceNotifications.DeviceAdded -= OnDeviceAdded;
                this.deviceNotifications.DeviceRemoved -= OnDeviceRemoved;
                this.deviceNotifications.DeviceStateChanged -= OnDeviceStateChanged;
                this.deviceNotifications.DefaultDeviceChanged -= OnDefaultDeviceChanged;
                this.deviceNotifications.Dispose();
                this.deviceNotifications = null;
            }
        }

        private void OnDeviceStateChanged(object sender, DeviceStateChangedEventArgs e)
        {
            // Endpoints not already in the list, such as devices that were not present at startup,
            // are added here when they come back; new devices come through OnDeviceAdded.
            var device = this.devices.Any(d => d.DeviceId == e.DeviceId);
            if (!device)
            {
                // The native device is disposed in the finally block whether or not an entry was
                // created.
                if (e.TryGetDevice(out MMDevice changedAudioDevice))
                {
                    try
                    {
                        if (CreateAudioDevice(changedAudioDevice) != null)
                        {
                            this.DevicesChanged?.Invoke(this, EventArgs.Empty);
                        }
                    }
                    finally
                    {
                        changedAudioDevice.Dispose();
                    }
                }

                return;
            }

            // Known devices are handled off the notification thread, since the handler can wait
            // about half a second for a device path.
            Task.Run(() => HandleDeviceStateChanged(e.DeviceId, e.DeviceState));
        }

        private async Task HandleDeviceStateChanged(string deviceId, DeviceState deviceState)
        {
            MMDevice device = null;
            int sanityCounter = 5; // Retry up to 5 times every 100 ms
            var is2_7 = this.audio.Version == XAudio2Version.Version27;

            // Runs at most five lookups while no path is known, with a 100 ms delay after each
            // miss. Under 2.7 the first result is kept whatever its path, because 2.7 entries are
            // identified by index.
            while (device?.DevicePath == null && sanityCounter-- > 0)
            {
                using (MMDeviceEnumerator enumerator = new MMDeviceEnumerator())
                {
                    device = enumerator.GetDevice(deviceId);
                }

                if (is2_7 || device?.DevicePath != null)
                {
                    break;
                }

                await Task.Delay(100);
            }

            // Returns only when no device object was found; a device still lacking a path
            // continues below.
            if (device is null)
            {
                Log.Debug($" >> AudioDeviceService.HandleDeviceStateChanged (awaiting device path) : '{deviceId}' (state: {deviceState})");
                return;
            }

            AudioDevice foundDevice;
            lock (devicesLock)
            {
                foundDevice = Devices.FirstOrDefault(d => d.DeviceId == deviceId) as AudioDevice;
            }
            if (foundDevice != null)
            {
                // Any state with the Active flag counts as active.
                foundDevice.IsActive = (deviceState & DeviceState.Active) != 0;
                if (is2_7)
                {
                    // Renumbers every entry, not just this one. Active devices get consecutive
                    // indices in list order and inactive ones get -1, e.g. active, inactive,
                    // active gives 0, -1, 1.
                    var i = 0;
                    lock (devicesLock)
                    {
                        foreach (var d in devices) // update ids in devices list
                        {
                            foundDevice = (AudioDevice) d;
                            foundDevice.InternalId = foundDevice.IsActive ? i++ : -1;
                        }
                    }
                }
                else
                {
                    // Refreshes the entry from the endpoint path, which also re-reads its channel
                    // count.
                    foundDevice.InternalId = device.DevicePath;
                    foundDevice.NumberOfChannels = RetrieveNumberOfChannels(device.DevicePath);
                }
            }

            Log.Debug($" >> AudioDeviceService.HandleDeviceStateChanged - device changed: '{deviceId}' (state: {deviceState})");
            // When the current device changed state, the current device falls back to the default
            // through the setter, which does nothing if the default is that same instance. The
            // disconnect event fires only for the three states listed.
            if (this.currentDevice?.DeviceId == deviceId)
            {
                this.CurrentDevice = this.DefaultDevice;
                if (deviceState == DeviceState.NotPresent || deviceState == DeviceState.UnPlugged || deviceState == DeviceState.Disabled)
                {
                    this.CurrentDeviceDisconnected?.Invoke(this, EventArgs.Empty);
                }
            }

            if (DefaultDevice?.DeviceId == deviceId)
            {
                DefaultDeviceChanged?.Invoke(this, EventArgs.Empty);
            }

            // Raised for every state change that gets this far, after the narrower events.
            DevicesChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Unknown ids are ignored. Only the list entry is removed; the current and default devices
        /// are left unchanged.
        /// </summary>
        private void OnDeviceRemoved(object sender, DeviceNotificationEventArgs e)
        {
            var deviceName = this.devices.SingleOrDefault(d => d.DeviceId == e.DeviceId)?.DeviceName;
            Log.Debug($" >> AudioDeviceService.OnDeviceRemoved : '{e.DeviceId}' '{deviceName}'");
            if (this.devices.SingleOrDefault(d => d.DeviceId == e.DeviceId) == null)
            {
                return;
            }

            lock (devicesLock)
            {
                this.devices.Remove(this.devices.SingleOrDefault(d => d.DeviceId == e.DeviceId));
            }
            this.DevicesChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnDeviceAdded(object sender, DeviceNotificationEventArgs e)
        {
            // The name is looked up before anything is added, so it is logged only for an id
            // already listed.
            var deviceName = this.devices.SingleOrDefault(d => d.DeviceId == e.DeviceId)?.DeviceName;
            Log.Debug($" >> AudioDeviceService.OnDeviceAdded : '{e.DeviceId}' '{deviceName}'");
            if (e.TryGetDevice(out MMDevice addedAudioDevice))
            {
                try
                {
                    // CreateAudioDevice adds the entry itself; the event fires only if it did, and
                    // the native device is disposed either way.
                    if (CreateAudioDevice(addedAudioDevice) != null)
                    {
                        this.DevicesChanged?.Invoke(this, EventArgs.Empty);
                    }
                }
                finally
                {
                    addedAudioDevice.Dispose();
                }
            }
        }

        /// <summary>
        /// Ignores the device already set as default and ids not in the list, so
        /// DefaultDeviceChanged fires only on a switch between listed devices.
        /// </summary>
        private void OnDefaultDeviceChanged(object sender, DeviceNotificationEventArgs e)
        {
            if (DefaultDevice?.DeviceId == e.DeviceId)
            {
                return;
            }
            var device = this.devices.Any(d => d.DeviceId == e.DeviceId);
            if (!device)
            {
                return;
            }

            var deviceName = this.devices.SingleOrDefault(d => d.DeviceId == e.DeviceId)?.DeviceName;
            Log.Debug($" >> AudioDeviceService.OnDefaultDeviceChanged : '{e.DeviceId}' '{deviceName}'");
            DefaultDevice = this.devices.SingleOrDefault(d => d.DeviceId == e.DeviceId);
            DefaultDeviceChanged?.Invoke(this, EventArgs.Empty);
        }

        private void InitializeEndpoints()
        {
            this.devices = new ObservableCollection<IAudioDevice>();

            // Under XAudio2 2.7, devices are listed by index. Each entry's InternalId is that
            // index, and every entry starts active.
            if (this.audio.Version == XAudio2Version.Version27)
            {
                var audio27 = (XAudio2_7) this.audio;
                if (audio27.GetDeviceCount() > 0)
                {
                    int defaultDevice = (int) audio27.DefaultDevice;
                    for (int i = 0; i < audio27.GetDeviceCount(); i++)
                    {
                        var devDetails = audio27.GetDeviceDetails(i);
                        // Entries with an empty id are skipped, so list positions can differ from
                        // device indices.
                        if (!String.IsNullOrEmpty(devDetails.DeviceId))
                        {
                            AudioDevice audioDevice;
                            try
                            {
                                audioDevice = new AudioDevice
                                              {
                                                  DeviceName = devDetails.DisplayName,
                                                  DeviceId = devDetails.DeviceId,
                                                  NumberOfChannels = devDetails.OutputFormat.Channels,
                                                  InternalId = i,
                                                  IsActive = true
                                              };
                            }
                            catch (Exception e)
                            {
                                Log.LogException(e, $"Exception when creating Audio Device. The audio device will be ignored.");
                                continue;
                            }

                            if (i == defaultDevice)
                            {
                                DefaultDevice = audioDevice;
                            }

                            this.devices.Add(audioDevice);
                        }
                    }
                }
            }
            else
            {
                MMDeviceCollection audioDevices;
                MMDevice defaultAudioDevice = null;
                using (var deviceEnumerator = new MMDeviceEnumerator())
                {
                    // Render endpoints in every state are enumerated so that unplugged or disabled
                    // devices are listed as inactive; CreateAudioDevice drops NotPresent ones.
                    audioDevices = deviceEnumerator.EnumAudioEndpoints(
                        DataFlow.Render,
                        DeviceState.Active | DeviceState.UnPlugged | DeviceState.NotPresent | DeviceState.Disabled);
                    // The default endpoint is requested only when at least one endpoint is active.
                    if (audioDevices.Any(x => x.DeviceState == DeviceState.Active))
                    {
                        defaultAudioDevice = deviceEnumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
                    }
                }

                foreach (var audioDevice in audioDevices)
                {
                    var device = CreateAudioDevice(audioDevice);
                    // The default is matched by endpoint id and set only if its entry was actually
                    // created.
                    if (device != null && defaultAudioDevice != null && audioDevice.DeviceID == defaultAudioDevice.DeviceID)
                    {
                        DefaultDevice = device;
                    }
                }
            }

            // Falls back to the first listed device, active or not, or to null when the list is
            // empty.
            if (DefaultDevice == null)
            {
                DefaultDevice = devices.FirstOrDefault();
            }

            Devices = devices;
        }

        /// <summary>
        /// Returns null without touching the list for NotPresent endpoints or when reading the
        /// device throws. Otherwise it adds the new entry under devicesLock. The caller keeps
        /// ownership of nativeDevice.
        /// </summary>
        private AudioDevice CreateAudioDevice(MMDevice nativeDevice)
        {
            AudioDevice audioDevice;
            try
            {
                if (nativeDevice.DeviceState == DeviceState.NotPresent)
                {
                    return null;
                }

                // A failed channel query yields -1 rather than an exception, so such a device is
                // still listed.
                var numberOfChannels = RetrieveNumberOfChannels(nativeDevice.DevicePath);
                audioDevice = new AudioDevice
                              {
                                  DeviceName = nativeDevice.FriendlyName,
                                  DeviceId = nativeDevice.DeviceID,
                                  NumberOfChannels = numberOfChannels,
                                  InternalId = nativeDevice.DevicePath,
                                  IsActive = nativeDevice.DeviceState == DeviceState.Active
                              };
            }
            catch (Exception e)
            {
                Log.LogException(e, $"Exception when creating Audio Device. The audio device will be ignored.");
                return null;
            }

            lock (devicesLock)
            {
                this.devices.Add(audioDevice);
            }

            return audioDevice;
        }

        /// <summary>
        /// Opens a separate, short-lived XAudio2 engine and a mastering voice on the given path at
        /// 44100 Hz, then reads the voice's input channel count. Any failure is logged and reported
        /// as -1.
        /// </summary>
        private int RetrieveNumberOfChannels(string devicePath)
        {
            try
            {
                using (var audio = XAudio2.CreateXAudio2())
                using (var voice = audio.CreateMasteringVoice(0, 44100, devicePath))
                {
                    return voice.VoiceDetails.InputChannels;
                }
            }
            catch (Exception e)
            {
                Log.LogException(e);
                return -1;
            }
        }
    }
}
