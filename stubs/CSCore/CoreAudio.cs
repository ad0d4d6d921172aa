// Stand-in for CSCore's Windows Core Audio API: one virtual render endpoint stands for the audio output device.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using CSCore.Win32;

namespace CSCore.Win32
{
    /// <summary>Base of the Core Audio objects; QueryInterface gives the other views of the same object.</summary>
    public abstract class ComObject : IDisposable
    {
        public IntPtr BasePtr { get; protected set; } = new IntPtr(1);

        /// <summary>
        /// Casts this object to T and gives null when it is not one; CSCore instead asks the COM
        /// object for the interface and wraps the pointer it gets back.
        /// </summary>
        public virtual T QueryInterface<T>() where T : class
        {
            return this as T;
        }

        /// <summary>
        /// Releases nothing here, whereas CSCore's ComObject releases its COM reference on Dispose.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}

namespace CSCore.CoreAudioAPI
{
    public enum DataFlow
    {
        Render = 0,
        Capture = 1,
        All = 2,
    }

    public enum Role
    {
        Console = 0,
        Multimedia = 1,
        Communications = 2,
    }

    [Flags]
    public enum DeviceState
    {
        Active = 1,
        Disabled = 2,
        NotPresent = 4,
        UnPlugged = 8,
        All = 15,
    }

    /// <summary>The virtual output device of this stand-in.</summary>
    internal static class StandInEndpoint
    {
        public const string Id = "{0.0.0.00000000}.{5f3c7b1e-0000-4000-8000-000000000001}";
        public const string Path = @"\\?\SWD#MMDEVAPI#StandInRender";
        public const string Name = "Virtual 7.1 output";
        public const int Channels = 8;
    }

    public class MMDevice : ComObject
    {
        internal MMDevice()
        {
        }

        public string DeviceID => StandInEndpoint.Id;

        public string DevicePath => StandInEndpoint.Path;

        public string FriendlyName => StandInEndpoint.Name;

        public DeviceState DeviceState => DeviceState.Active;
    }

    public class MMDeviceCollection : IEnumerable<MMDevice>, IDisposable
    {
        private readonly List<MMDevice> devices;

        internal MMDeviceCollection(IEnumerable<MMDevice> devices)
        {
            this.devices = devices.ToList();
        }

        public int Count => devices.Count;

        public MMDevice this[int index] => devices[index];

        public IEnumerator<MMDevice> GetEnumerator() => devices.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose()
        {
        }
    }

    public class MMDeviceEnumerator : ComObject
    {
        /// <summary>
        /// An unknown id gives null in this stub; CSCore's enumerator throws a
        /// CoreAudioAPIException when Windows reports no such device.
        /// </summary>
        public MMDevice GetDevice(string id)
        {
            return id == StandInEndpoint.Id ? new MMDevice() : null;
        }

        public MMDeviceCollection EnumAudioEndpoints(DataFlow dataFlow, DeviceState stateMask)
        {
            var render = dataFlow != DataFlow.Capture && (stateMask & DeviceState.Active) != 0;
            return new MMDeviceCollection(render ? new[] { new MMDevice() } : new MMDevice[0]);
        }

        /// <summary>
        /// The role is ignored, and DataFlow.All still gives the render device. Windows accepts
        /// only Render or Capture for a default endpoint, and CSCore throws when Windows finds
        /// none; this stub gives null for Capture instead.
        /// </summary>
        public MMDevice GetDefaultAudioEndpoint(DataFlow dataFlow, Role role)
        {
            return dataFlow == DataFlow.Capture ? null : new MMDevice();
        }
    }

    public class DeviceNotificationEventArgs : EventArgs
    {
        public DeviceNotificationEventArgs(string deviceId)
        {
            DeviceId = deviceId;
        }

        public string DeviceId { get; }

        public bool TryGetDevice(out MMDevice device)
        {
            device = new MMDeviceEnumerator().GetDevice(DeviceId);
            return device != null;
        }
    }

    public class DeviceStateChangedEventArgs : DeviceNotificationEventArgs
    {
        public DeviceStateChangedEventArgs(string deviceId, DeviceState deviceState)
            : base(deviceId)
        {
            DeviceState = deviceState;
        }

        public DeviceState DeviceState { get; }
    }

    /// <summary>Device change notifications; the virtual device never changes, so none are raised.</summary>
    public class MMNotificationClient : IDisposable
    {
        public event EventHandler<DeviceStateChangedEventArgs> DeviceStateChanged;

        public event EventHandler<DeviceNotificationEventArgs> DeviceAdded;

        public event EventHandler<DeviceNotificationEventArgs> DeviceRemoved;

        public event EventHandler<DeviceNotificationEventArgs> DefaultDeviceChanged;

        public void Dispose()
        {
            DeviceStateChanged = null;
            DeviceAdded = null;
            DeviceRemoved = null;
            DefaultDeviceChanged = null;
        }
    }

    public interface IAudioSessionNotification
    {
        int OnSessionCreated(IntPtr newSession);
    }

    public interface IAudioSessionEvents
    {
    }

    public class AudioSessionSimpleVolumeChangedEventArgs : EventArgs
    {
        public AudioSessionSimpleVolumeChangedEventArgs(float newVolume, bool isMuted)
        {
            NewVolume = newVolume;
            IsMuted = isMuted;
        }

        public float NewVolume { get; }

        public bool IsMuted { get; }
    }

    public class AudioSessionEvents : IAudioSessionEvents
    {
        public event EventHandler<AudioSessionSimpleVolumeChangedEventArgs> SimpleVolumeChanged;

        internal void RaiseSimpleVolumeChanged(float volume, bool isMuted)
        {
            SimpleVolumeChanged?.Invoke(this, new AudioSessionSimpleVolumeChangedEventArgs(volume, isMuted));
        }
    }

    /// <summary>The volume of this process's session on the virtual device.</summary>
    public class SimpleAudioVolume : ComObject
    {
        private readonly AudioSessionControl session;

        internal SimpleAudioVolume(AudioSessionControl session)
        {
            this.session = session;
        }

        public float MasterVolume
        {
            get { return session.Volume; }
            set { session.SetVolume(value, session.Muted); }
        }

        public bool IsMuted
        {
            get { return session.Muted; }
            set { session.SetVolume(session.Volume, value); }
        }
    }

    public class AudioSessionControl : ComObject
    {
        private readonly List<AudioSessionEvents> callbacks = new List<AudioSessionEvents>();

        internal AudioSessionControl()
        {
        }

        internal float Volume { get; private set; } = 1f;

        internal bool Muted { get; private set; }

        public override T QueryInterface<T>()
        {
            if (typeof(T) == typeof(SimpleAudioVolume))
            {
                return new SimpleAudioVolume(this) as T;
            }

            if (typeof(T) == typeof(AudioSessionControl2))
            {
                return new AudioSessionControl2(this) as T;
            }

            return base.QueryInterface<T>();
        }

        /// <summary>
        /// Only AudioSessionEvents instances are kept here; any other IAudioSessionEvents is
        /// dropped without error, while Core Audio registers any callback object.
        /// </summary>
        public void RegisterAudioSessionNotification(IAudioSessionEvents notifications)
        {
            var events = notifications as AudioSessionEvents;
            if (events != null)
            {
                lock (callbacks)
                {
                    callbacks.Add(events);
                }
            }
        }

        public void UnregisterAudioSessionNotification(IAudioSessionEvents notifications)
        {
            lock (callbacks)
            {
                callbacks.Remove(notifications as AudioSessionEvents);
            }
        }

        internal void SetVolume(float volume, bool muted)
        {
            if (Math.Abs(volume - Volume) < float.Epsilon && muted == Muted)
            {
                return;
            }

            // Out-of-range volumes are clamped here; ISimpleAudioVolume rejects levels outside 0
            // to 1 with an error, which CSCore raises as an exception.
            Volume = Math.Max(0f, Math.Min(1f, volume));
            Muted = muted;
            List<AudioSessionEvents> current;
            lock (callbacks)
            {
                current = callbacks.ToList();
            }

            current.ForEach(c => c.RaiseSimpleVolumeChanged(Volume, Muted));
        }
    }

    public class AudioSessionControl2 : AudioSessionControl
    {
        /// <summary>
        /// The session argument is ignored, so this object has its own volume and mute state and
        /// its own callbacks, unlike Core Audio, where both interfaces reach the same session.
        /// </summary>
        internal AudioSessionControl2(AudioSessionControl session)
        {
        }

        public int ProcessID => Process.GetCurrentProcess().Id;
    }

    /// <summary>The sessions of the virtual device: one for this process.</summary>
    public class AudioSessionManager2 : ComObject
    {
        private static readonly AudioSessionControl ProcessSession = new AudioSessionControl();
        private readonly List<IAudioSessionNotification> notifications = new List<IAudioSessionNotification>();

        private AudioSessionManager2()
        {
        }

        public static AudioSessionManager2 FromMMDevice(MMDevice device)
        {
            if (device == null)
            {
                throw new ArgumentNullException(nameof(device));
            }

            return new AudioSessionManager2();
        }

        public IEnumerable<AudioSessionControl> GetSessionEnumerator()
        {
            yield return ProcessSession;
        }

        /// <summary>
        /// Notifications are only stored: OnSessionCreated is never called, since this stub never
        /// creates a session after startup.
        /// </summary>
        public void RegisterSessionNotification(IAudioSessionNotification notification)
        {
            lock (notifications)
            {
                notifications.Add(notification);
            }
        }

        public void UnregisterSessionNotification(IAudioSessionNotification notification)
        {
            lock (notifications)
            {
                notifications.Remove(notification);
            }
        }
    }
}
