/*
 * Tracks and controls the volume and mute state of this process's own audio session on the current
 * render device, using CSCore's Core Audio wrappers. On construction, and whenever the device
 * service reports a device change, BuildConfiguration tears down the previous setup. It then opens
 * a session manager for the chosen device, registers for new-session notifications, and searches
 * for a session whose process ID matches this process. Once a match is found,
 * SubscribeAudioSession caches the session's volume and mute, listens to its throttled volume
 * events and sets isConfigured. If no session exists yet, OnSessionCreated repeats the search when
 * a new session is reported. Two locks guard the session manager and the configured state
 * separately, and each flag or field is checked both before and after its lock is taken.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Registration;

using CSCore.CoreAudioAPI;

namespace Syrora.SoundStudio.Player.Internal
{
    [Component(Lifecycle.Singleton, registeredAs: new[] { typeof(IVolumeControl)})]
    internal sealed class VolumeControl : IVolumeControl, INotifyPropertyChanged, IAudioSessionNotification, IDisposable
    {
        private readonly IAudioDeviceService deviceService;
        // Guards isConfigured and the session fields that SubscribeAudioSession sets and
        // CleanupConfiguration clears.
        private readonly object configLocker = new object();
        // Guards audioSessionManager, which a thread-pool rebuild may replace while a session
        // notification is reading it.
        private readonly object audioSessionManagerLocker = new object();
        private static readonly Logger<VolumeControl> Logger = new NLogLogger<VolumeControl>();

        private AudioSessionControl sessionControl;

        // Event sink registered with the session; its SimpleVolumeChanged event feeds
        // volumeObservable.
        private AudioSessionEvents sessionCallback;
        private SimpleAudioVolume simpleVolume;
        private IDisposable volumeObservable;
        // Local copies of the session values, seeded when a session is subscribed and still
        // writable while unconfigured.
        private float volume;
        private bool isMuted;
        private AudioSessionManager2 audioSessionManager;
        private bool isConfigured;

        public VolumeControl(IAudioDeviceService deviceService)
        {
            this.deviceService = deviceService;
            deviceService.CurrentDeviceChanged += DeviceServiceOnCurrentDeviceChanged;

            // This first build runs synchronously, so construction waits for device enumeration
            // and notification registration; later rebuilds run on the thread pool.
            BuildConfiguration();
        }

        public float MasterVolume
        {
            get
            {
                return volume;
            }

            set
            {
                // The equality check stops an echo loop: after a caller sets 0.5, the session's
                // change event later brings 0.5 back through OnVolumeNotification and ends here
                // with no write and no PropertyChanged.
                if(value != volume)
                {
                    volume = value;

                    // Before a session is found, the value is only stored locally;
                    // SubscribeAudioSession later overwrites it with the session's own volume.
                    if (isConfigured)
                    {
                        simpleVolume.MasterVolume = volume;
                    }
                    else
                    {
                        Logger.Debug(nameof(MasterVolume), "Not yet configured.");
                    }
                    
                    OnPropertyChanged();
                }
            }
        }

        public bool IsMuted
        {
            get
            {
                return isMuted;
            }

            set
            {
                if(value != isMuted)
                {
                    isMuted = value;

                    // Same rule as MasterVolume: the session is written only once configured, and
                    // the local value is replaced on subscribe.
                    if (isConfigured)
                    {
                        simpleVolume.IsMuted = isMuted;
                    }
                    else
                    {
                        Logger.Debug(nameof(IsMuted), "Not yet configured.");
                    }

                    OnPropertyChanged();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void Dispose()
        {
            // Detaching first keeps further device changes from starting rebuilds during teardown.
            deviceService.CurrentDeviceChanged -= DeviceServiceOnCurrentDeviceChanged;
            CleanupConfiguration();
        }

        // Called by the session manager registered in InitializeAudioSessionManager, possibly on
        // another thread; the double check on isConfigured avoids a second search once a session
        // is held. It returns 0, the success HRESULT.
        int IAudioSessionNotification.OnSessionCreated( IntPtr newSession)
        {
            Logger.Debug(nameof(IAudioSessionNotification.OnSessionCreated));

            if (!isConfigured)
            {
                lock (configLocker)
                {
                    Logger.Debug(nameof(IAudioSessionNotification.OnSessionCreated), "Inside lock.");

                    if (!isConfigured)
                    {
                        // The newSession pointer is not inspected; the whole session list is
                        // scanned again for this process's session.
                        TryToFindSession();
                    }
                    else
                    {
                        Logger.Debug(nameof(IAudioSessionNotification.OnSessionCreated), "Already configured.");
                    }
                }
            }
            else
            {
                Logger.Debug(nameof(IAudioSessionNotification.OnSessionCreated), "Already configured.");
            }

            return 0;
        }

        private void CleanupConfiguration()
        {
            Logger.Debug(nameof(CleanupConfiguration));

            // The manager is unregistered, disposed and nulled under its own lock, so a later
            // TryToFindSession sees null and returns without enumerating.
            if (audioSessionManager != null)
            {
                lock (audioSessionManagerLocker)
                {
                    if (audioSessionManager != null)
                    {
                        audioSessionManager.UnregisterSessionNotification(this);
                        audioSessionManager.Dispose();
                        audioSessionManager = null;
                    }
                }
            }

            // The flag is read again inside the lock, so two concurrent cleanups cannot dispose
            // the same objects twice.
            if (!isConfigured)
            {
                return;
            }

            lock (configLocker)
            {
                if (!isConfigured)
                {
                    return;
                }

                // The event subscription is disposed before the volume and session objects whose
                // values it feeds back through the setters.
                volumeObservable?.Dispose();
                volumeObservable = null;
                simpleVolume?.Dispose();
                simpleVolume = null;
                sessionControl?.Dispose();
                sessionControl = null;
                isConfigured = false;
            }
        }

        private void DeviceServiceOnCurrentDeviceChanged(object sender, EventArgs eventArgs)
        {
            // The rebuild runs on the thread pool so the code raising the device event does not
            // wait for enumeration and registration; the task is not awaited.
            Task.Run(() => BuildConfiguration());
        }

        private void OnVolumeNotification(AudioSessionSimpleVolumeChangedEventArgs e)
        {
            Logger.Debug(nameof(OnVolumeNotification));

            // Because of the throttle, these values arrive only after 100 ms with no further
            // change. They go through the setters, so listeners get PropertyChanged and, when
            // configured, the value is written back to the session.
            MasterVolume = e.NewVolume;
            IsMuted = e.IsMuted;
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private MMDevice GetCurrentDevice(MMDeviceEnumerator deviceEnumerator)
        {
            // The device service's current device is matched by ID among active render endpoints.
            // If there is no ID or no match, the system default multimedia render endpoint is
            // used, unless the service lists no active devices, in which case the result is null.
            var id = deviceService.CurrentDevice?.DeviceId;
            if(!string.IsNullOrEmpty(id))
            {
                foreach(var device in deviceEnumerator.EnumAudioEndpoints(DataFlow.Render, DeviceState.Active))
                {
                    if(device.DeviceID == id)
                    {
                        return device;
                    }
                }
            }

            if (!deviceService.ActiveDevices.Any())
            {
                return null;
            }

            return deviceEnumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        }

        private void BuildConfiguration()
        {
            // Cleanup runs first, so the previous device's manager registration and session
            // subscription do not outlive the switch.
            CleanupConfiguration();

            using (var deviceEnumerator = new MMDeviceEnumerator())
            {
                Logger.Debug(nameof(BuildConfiguration), "Starting devices enumeration.");

                // The device is disposed when this block ends; only the session manager created
                // from it is kept in the field.
                using (var currentDevice = GetCurrentDevice(deviceEnumerator))
                {
                    if (currentDevice == null)
                    {
                        Logger.Debug(nameof(BuildConfiguration), $"{nameof(currentDevice)} == null");
                        return;
                    }

                    InitializeAudioSessionManager(currentDevice);

                    // Registering the manager may already have fired OnSessionCreated and
                    // configured a session, so the flag is checked again under the lock before
                    // searching.
                    lock (configLocker)
                    {
                        Logger.Debug(nameof(BuildConfiguration), $"Inside {nameof(configLocker)} lock.");

                        if (!isConfigured)
                        {
                            TryToFindSession();
                        }
                        else
                        {
                            Logger.Debug(nameof(IAudioSessionNotification.OnSessionCreated), "Already configured.");
                        }
                    }
                }
            }
        }

        private void TryToFindSession()
        {
            Logger.Debug(nameof(TryToFindSession));

            // Sessions are matched by process ID, and the first session owned by this process is
            // taken.
            var processId = Process.GetCurrentProcess().Id;

            if (audioSessionManager != null)
            {
                lock (audioSessionManagerLocker)
                {
                    Logger.Debug(nameof(TryToFindSession), $"Inside {nameof(audioSessionManagerLocker)} lock.");

                    if (audioSessionManager == null)
                    {
                        Logger.Debug(nameof(BuildConfiguration), $"{nameof(audioSessionManager)} == null");
                        return;
                    }

                    foreach (var session in audioSessionManager.GetSessionEnumerator())
                    {
                        if (session == null)
                        {
                            Logger.Debug(nameof(BuildConfiguration), $"{nameof(session)} == null");
                        }
                        else if (session.QueryInterface<AudioSessionControl2>()?.ProcessID == processId)
                        {
                            Logger.Debug(nameof(BuildConfiguration), "Session found!");
                            SubscribeAudioSession(session);
                            break;
                        }
                    }
                }
            }
            else
            {
                Logger.Debug(nameof(BuildConfiguration), $"{nameof(audioSessionManager)} == null");
            }
        }

        private void SubscribeAudioSession(AudioSessionControl session)
        {
            // Both callers hold configLocker, and TryToFindSession also holds
            // audioSessionManagerLocker here, so these fields are not changed concurrently by
            // cleanup.
            sessionControl = session;
            simpleVolume = sessionControl.QueryInterface<SimpleAudioVolume>();
            volume = simpleVolume.MasterVolume;
            isMuted = simpleVolume.IsMuted;

            sessionCallback = new AudioSessionEvents();
            sessionControl.RegisterAudioSessionNotification(sessionCallback);
            
            // FromEvent adapts the (sender, e) handler into a stream of event args. Throttle
            // forwards a value only after 100 ms without another change, so a burst of slider
            // events yields just its last value, delivered on an Rx scheduler thread rather than
            // the event's thread.
            volumeObservable = Observable
                .FromEvent<EventHandler<AudioSessionSimpleVolumeChangedEventArgs>, AudioSessionSimpleVolumeChangedEventArgs>(
                    handler => (sender, e) => handler.Invoke(e),
                    handler => sessionCallback.SimpleVolumeChanged += handler,
                    handler => sessionCallback.SimpleVolumeChanged -= handler)
                .Throttle(TimeSpan.FromMilliseconds(100))
                .Subscribe(OnVolumeNotification);

            // The fields above were assigned directly, bypassing the setters, so PropertyChanged
            // is raised here explicitly for both properties.
            isConfigured = true;
            OnPropertyChanged(nameof(MasterVolume));
            OnPropertyChanged(nameof(IsMuted));
        }

        private void InitializeAudioSessionManager(MMDevice currentDevice)
        {
            Logger.Debug(nameof(InitializeAudioSessionManager));

            lock (audioSessionManagerLocker)
            {
                Logger.Debug(nameof(InitializeAudioSessionManager), $"Inside {nameof(audioSessionManagerLocker)} lock.");

                audioSessionManager = AudioSessionManager2.FromMMDevice(currentDevice);
                Logger.Debug(nameof(InitializeAudioSessionManager), $"{nameof(audioSessionManager)} initialized.");

                // Registration runs on a new thread set to a multithreaded apartment, whatever the
                // caller's apartment. Join blocks until it finishes, still inside the manager
                // lock.
                var thread = new Thread(() => audioSessionManager.RegisterSessionNotification(this));
                thread.SetApartmentState(ApartmentState.MTA);
                thread.Start();
                thread.Join();

                Logger.Debug(nameof(InitializeAudioSessionManager), "Session Notification registered.");
            }
        }
    }
}
