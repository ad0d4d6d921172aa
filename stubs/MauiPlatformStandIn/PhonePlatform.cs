// Plain stand-in for the phone's platform storage (no phone here): MAUI Essentials' Preferences,
// SecureStorage and FileSystem get file-backed implementations under one root directory; the network state,
// app identity and battery are settable stand-ins.
using System.Collections.Concurrent;
using System.Reflection;
using System.Text.Json;
using Microsoft.Maui.Storage;

namespace MauiPlatformStandIn
{
    public static class PhonePlatform
    {
        /// <summary>
        /// Puts the file-backed preferences, secure storage and app directories under <paramref name="rootDirectory"/>
        /// behind MAUI Essentials' static entry points.
        /// </summary>
        public static void Install(string rootDirectory)
        {
            Directory.CreateDirectory(rootDirectory);
            SetInternal(typeof(Preferences), "SetDefault", new FilePreferences(Path.Combine(rootDirectory, "preferences")));
            SetInternal(typeof(SecureStorage), "SetDefault", new FileSecureStorage(Path.Combine(rootDirectory, "securestorage.json")));
            SetInternal(typeof(FileSystem), "SetCurrent", new DirectoryFileSystem(rootDirectory));
            SetInternal(typeof(Microsoft.Maui.Networking.Connectivity), "SetCurrent", Network);
            SetInternal(typeof(Microsoft.Maui.ApplicationModel.AppInfo), "SetCurrent", App);
            SetInternal(typeof(Microsoft.Maui.Devices.Battery), "SetDefault", PhoneBattery);
            SetInternal(typeof(Microsoft.Maui.Devices.DeviceDisplay), "SetCurrent", Display);
        }

        /// <summary>The phone's battery; full, on battery power, until changed.</summary>
        public static StandInBattery PhoneBattery { get; } = new();

        /// <summary>The phone's screen: 1080x2400 at density 2.75, portrait, 60 Hz.</summary>
        public static StandInDisplay Display { get; } = new();

        /// <summary>The installed app's identity; set its package name and version before starting it.</summary>
        public static StandInAppInfo App { get; } = new();

        /// <summary>The phone's network state; online over Wi-Fi until changed.</summary>
        public static StandInConnectivity Network { get; } = new();

        private static void SetInternal(Type type, string methodName, object implementation) =>
            type.GetMethod(methodName, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)!
                .Invoke(null, new[] { implementation });
    }

    /// <summary>Preferences kept as one JSON file per shared name.</summary>
    public sealed class FilePreferences : IPreferences
    {
        private readonly string _directory;
        private readonly object _lock = new();

        public FilePreferences(string directory)
        {
            _directory = directory;
            Directory.CreateDirectory(directory);
        }

        public bool ContainsKey(string key, string? sharedName = null) => Load(sharedName).ContainsKey(key);

        public void Remove(string key, string? sharedName = null) => Update(sharedName, values => values.Remove(key));

        public void Clear(string? sharedName = null) => Update(sharedName, values => values.Clear());

        public void Set<T>(string key, T value, string? sharedName = null) =>
            Update(sharedName, values =>
            {
                if (value is null)
                    values.Remove(key);
                else
                    values[key] = value is DateTime dateTime ? dateTime.ToBinary().ToString() : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)!;
            });

        public T Get<T>(string key, T defaultValue, string? sharedName = null)
        {
            if (!Load(sharedName).TryGetValue(key, out var text))
                return defaultValue;
            var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (target == typeof(DateTime))
                return (T)(object)DateTime.FromBinary(long.Parse(text));
            if (target == typeof(DateTimeOffset))
                return (T)(object)DateTimeOffset.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
            return (T)Convert.ChangeType(text, target, System.Globalization.CultureInfo.InvariantCulture);
        }

        private string FilePath(string? sharedName) => Path.Combine(_directory, (string.IsNullOrEmpty(sharedName) ? "default" : sharedName) + ".json");

        private Dictionary<string, string> Load(string? sharedName)
        {
            lock (_lock)
            {
                var path = FilePath(sharedName);
                return File.Exists(path)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new()
                    : new Dictionary<string, string>();
            }
        }

        private void Update(string? sharedName, Action<Dictionary<string, string>> change)
        {
            lock (_lock)
            {
                var values = Load(sharedName);
                change(values);
                File.WriteAllText(FilePath(sharedName), JsonSerializer.Serialize(values));
            }
        }
    }

    /// <summary>Secure storage kept in one file (the phone's keystore is not here).</summary>
    public sealed class FileSecureStorage : ISecureStorage
    {
        private readonly string _path;
        private readonly object _lock = new();

        public FileSecureStorage(string path) { _path = path; }

        public Task<string?> GetAsync(string key)
        {
            lock (_lock)
                return Task.FromResult(Load().TryGetValue(key, out var value) ? value : null);
        }

        public Task SetAsync(string key, string value)
        {
            lock (_lock)
            {
                var values = Load();
                values[key] = value;
                Save(values);
            }
            return Task.CompletedTask;
        }

        public bool Remove(string key)
        {
            lock (_lock)
            {
                var values = Load();
                var removed = values.Remove(key);
                Save(values);
                return removed;
            }
        }

        public void RemoveAll()
        {
            lock (_lock)
                Save(new Dictionary<string, string>());
        }

        private Dictionary<string, string> Load() =>
            File.Exists(_path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(_path)) ?? new() : new();

        private void Save(Dictionary<string, string> values) => File.WriteAllText(_path, JsonSerializer.Serialize(values));
    }

    /// <summary>The app's data and cache directories under one root.</summary>
    public sealed class DirectoryFileSystem : IFileSystem
    {
        private readonly string _root;

        public DirectoryFileSystem(string root)
        {
            _root = root;
            Directory.CreateDirectory(AppDataDirectory);
            Directory.CreateDirectory(CacheDirectory);
        }

        public string CacheDirectory => Path.Combine(_root, "cache");

        public string AppDataDirectory => Path.Combine(_root, "data");

        /// <summary>
        /// Files come from the program's base directory here, not from the assets bundled in the
        /// app package as MAUI reads them.
        /// </summary>
        public Task<Stream> OpenAppPackageFileAsync(string filename) =>
            Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));

        public Task<bool> AppPackageFileExistsAsync(string filename) =>
            Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
    }

    /// <summary>The phone's network state, switched by whoever runs the app.</summary>
    public sealed class StandInConnectivity : Microsoft.Maui.Networking.IConnectivity
    {
        private Microsoft.Maui.Networking.NetworkAccess _networkAccess = Microsoft.Maui.Networking.NetworkAccess.Internet;

        public IEnumerable<Microsoft.Maui.Networking.ConnectionProfile> ConnectionProfiles =>
            _networkAccess == Microsoft.Maui.Networking.NetworkAccess.None
                ? Array.Empty<Microsoft.Maui.Networking.ConnectionProfile>()
                : new[] { Microsoft.Maui.Networking.ConnectionProfile.WiFi };

        public Microsoft.Maui.Networking.NetworkAccess NetworkAccess
        {
            get => _networkAccess;
            set
            {
                if (_networkAccess == value)
                    return;
                _networkAccess = value;
                ConnectivityChanged?.Invoke(this, new Microsoft.Maui.Networking.ConnectivityChangedEventArgs(value, ConnectionProfiles));
            }
        }

        public event EventHandler<Microsoft.Maui.Networking.ConnectivityChangedEventArgs>? ConnectivityChanged;
    }

    /// <summary>The phone's battery state as MAUI Essentials reports it.</summary>
    /// <summary>The phone's main display; its screen stays on when asked.</summary>
    public sealed class StandInDisplay : Microsoft.Maui.Devices.IDeviceDisplay
    {
        public bool KeepScreenOn { get; set; }

        public Microsoft.Maui.Devices.DisplayInfo MainDisplayInfo { get; } = new(1080, 2400, 2.75,
            Microsoft.Maui.Devices.DisplayOrientation.Portrait, Microsoft.Maui.Devices.DisplayRotation.Rotation0, 60);

        /// <summary>
        /// Handlers are neither stored nor called, so MainDisplayInfoChanged never fires in this
        /// stub, unlike MAUI's DeviceDisplay, which raises it when the display's orientation or
        /// metrics change.
        /// </summary>
        public event EventHandler<Microsoft.Maui.Devices.DisplayInfoChangedEventArgs> MainDisplayInfoChanged { add { } remove { } }
    }

    public sealed class StandInBattery : Microsoft.Maui.Devices.IBattery
    {
        public double ChargeLevel { get; set; } = 1d;

        public Microsoft.Maui.Devices.BatteryState State { get; set; } = Microsoft.Maui.Devices.BatteryState.Discharging;

        public Microsoft.Maui.Devices.BatteryPowerSource PowerSource { get; set; } = Microsoft.Maui.Devices.BatteryPowerSource.Battery;

        public Microsoft.Maui.Devices.EnergySaverStatus EnergySaverStatus { get; set; } = Microsoft.Maui.Devices.EnergySaverStatus.Off;

        /// <summary>
        /// Setting ChargeLevel, State or PowerSource never raises BatteryInfoChanged, and setting
        /// EnergySaverStatus never raises EnergySaverStatusChanged, unlike MAUI's Battery, which
        /// raises them when the device reports a change.
        /// </summary>
        public event EventHandler<Microsoft.Maui.Devices.BatteryInfoChangedEventArgs>? BatteryInfoChanged;

        public event EventHandler<Microsoft.Maui.Devices.EnergySaverStatusChangedEventArgs>? EnergySaverStatusChanged;
    }

    /// <summary>The installed app's identity as the phone reports it.</summary>
    public sealed class StandInAppInfo : Microsoft.Maui.ApplicationModel.IAppInfo
    {
        public string PackageName { get; set; } = "app";

        public string Name { get; set; } = "app";

        public Version Version { get; set; } = new(1, 0);

        public string VersionString => Version.ToString();

        public string BuildString { get; set; } = "1";

        /// <summary>
        /// An empty body here, unlike MAUI's AppInfo.ShowSettingsUI, which opens the app's page in
        /// the system settings.
        /// </summary>
        public void ShowSettingsUI()
        {
        }

        /// <summary>
        /// Always Light in this stub, unlike MAUI, which reports the theme the system currently
        /// requests.
        /// </summary>
        public Microsoft.Maui.ApplicationModel.AppTheme RequestedTheme => Microsoft.Maui.ApplicationModel.AppTheme.Light;

        public Microsoft.Maui.ApplicationModel.AppPackagingModel PackagingModel => Microsoft.Maui.ApplicationModel.AppPackagingModel.Packaged;

        /// <summary>
        /// Always left-to-right in this stub, unlike MAUI, which follows the layout direction of
        /// the device's language.
        /// </summary>
        public Microsoft.Maui.ApplicationModel.LayoutDirection RequestedLayoutDirection => Microsoft.Maui.ApplicationModel.LayoutDirection.LeftToRight;
    }
}
