// Stand-in for the Android platform APIs: the android.* types the app's Android classes call, each doing the plain work
// of the phone's system (services, settings, permissions, activities) on state the host sets.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android
{
    /// <summary>The permission names of the Android manifest.</summary>
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
        }
    }
}

namespace Android.Runtime
{
    /// <summary>An object of the Java runtime.</summary>
    public interface IJavaObject
    {
    }
}

namespace Android.Content
{
    /// <summary>
    /// A context of the app on the phone: the phone's system services, the activities started from it (the phone's
    /// screen shows the last one) and the packages installed on the phone.
    /// </summary>
    public class Context : Java.Lang.Object
    {
        public const string BluetoothService = "bluetooth";
        public const string NotificationService = "notification";
        public const string LocationService = "location";
        public const string ConnectivityService = "connectivity";

        private readonly PhoneSystem _system;

        /// <summary>A context of a new phone.</summary>
        public Context(string packageName)
        {
            _system = new PhoneSystem(packageName);
        }

        /// <summary>Another context (an activity) of the same app on the same phone.</summary>
        protected Context(Context application)
        {
            _system = application._system;
        }

        public string PackageName => _system.PackageName;

        /// <summary>The app's resources (its APK's drawables).</summary>
        public Android.Content.Res.Resources Resources => _system.Resources;

        /// <summary>The phone's package manager.</summary>
        public Android.Content.PM.PackageManager PackageManager => _system.PackageManager;

        /// <summary>The system services of the phone, by name.</summary>
        public IDictionary<string, Java.Lang.Object> SystemServices => _system.Services;

        /// <summary>The packages installed on the phone (an intent for a package not installed finds no activity).</summary>
        public ISet<string> InstalledPackages => _system.InstalledPackages;

        /// <summary>The intents the phone started activities for, in order.</summary>
        public IReadOnlyList<Intent> StartedActivities => _system.Started.ToList();

        public Java.Lang.Object GetSystemService(string name) => _system.Services.TryGetValue(name, out var service) ? service : null;

        public void StartActivity(Intent intent)
        {
            if (intent.Package != null && !_system.InstalledPackages.Contains(intent.Package))
                throw new ActivityNotFoundException($"No Activity found to handle {intent.Action} in package {intent.Package}");
            lock (_system.Started)
                _system.Started.Add(intent);
        }

        private sealed class PhoneSystem
        {
            public PhoneSystem(string packageName)
            {
                PackageName = packageName;
                PackageManager = new Android.Content.PM.PackageManager(packageName);
            }

            public Android.Content.Res.Resources Resources { get; } = new();

            public Android.Content.PM.PackageManager PackageManager { get; }

            public string PackageName { get; }

            public Dictionary<string, Java.Lang.Object> Services { get; } = new();

            public HashSet<string> InstalledPackages { get; } = new();

            public List<Intent> Started { get; } = new();
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000,
    }

    /// <summary>An intent: the action, its data, the package that is to handle it and the launch flags.</summary>
    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";

        private readonly HashSet<string> _categories = new();
        private readonly Dictionary<string, string> _extras = new();

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; private set; }

        public IReadOnlyCollection<string> Categories => _categories;

        public IReadOnlyDictionary<string, string> Extras => _extras;

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent AddCategory(string category)
        {
            _categories.Add(category);
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            _extras[name] = value;
            return this;
        }

        public Android.Net.Uri Data { get; private set; }

        public string Package { get; private set; }

        public ActivityFlags Flags { get; private set; }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }
    }

    public class ActivityNotFoundException : Java.Lang.Exception
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }

    public sealed class IntentSender : Java.Lang.Object
    {
        public class SendIntentException : Java.Lang.Exception
        {
        }
    }

    /// <summary>Which button of a dialog the user pressed.</summary>
    public sealed class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) => Which = which;

        public int Which { get; }
    }
}

namespace Android.Content.Res
{
    /// <summary>The system's resources: its configuration (the languages set on the phone).</summary>
    public sealed class Resources : Java.Lang.Object
    {
        public static Resources System { get; } = new();

        /// <summary>The drawables of the app's APK, by name (a resource's id is its position + 0x7f080000).</summary>
        public List<string> Drawables { get; } = new();

        /// <summary>The id of a resource; 0 when there is no such resource.</summary>
        public int GetIdentifier(string name, string defType, string defPackage) =>
            defType == "drawable" && Drawables.IndexOf(name) is var index and >= 0 ? 0x7f080000 + index : 0;

        public class NotFoundException : Java.Lang.Exception
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }

        public Configuration Configuration { get; } = new();
    }

    public sealed class Configuration : Java.Lang.Object
    {
        private Android.OS.LocaleList _locales;

        /// <summary>The phone's languages, first the one in use; unless set, the phone's default locale.</summary>
        public Android.OS.LocaleList Locales
        {
            get => _locales ?? new Android.OS.LocaleList(Java.Util.Locale.Default);
            set => _locales = value;
        }
    }
}

namespace Android.OS
{
    /// <summary>The phone's build: maker, model, Android release and security patch, as the phone reports them.</summary>
    public static class Build
    {
        public static string Manufacturer { get; set; } = "StandIn";

        public static string Model { get; set; } = "StandInPhone";

        public static class VERSION
        {
            public static string Release { get; set; } = "14";

            public static string SecurityPatch { get; set; } = "2026-01-01";
        }
    }

    public enum BuildVersionCodes
    {
        P = 28,
        Q = 29,
        R = 30,
        Tiramisu = 33,
    }

    /// <summary>The phone's list of languages.</summary>
    public sealed class LocaleList : Java.Lang.Object
    {
        private readonly Java.Util.Locale[] _locales;

        public LocaleList(params Java.Util.Locale[] locales) => _locales = locales;

        public int Size() => _locales.Length;

        public Java.Util.Locale Get(int index) => index >= 0 && index < _locales.Length ? _locales[index] : null;
    }
}

namespace Android.App
{
    /// <summary>The app on the phone; <see cref="Context"/> is its application context.</summary>
    public class Application : Android.Content.Context
    {
        public Application(string packageName) : base(packageName)
        {
        }

        public static new Android.Content.Context Context { get; set; }
    }

    /// <summary>An activity of the app (its screen), on the same phone as the app.</summary>
    public class Activity : Android.Content.Context
    {
        public Activity(Application application) : base(application)
        {
        }

        /// <summary>The dialogs the activity shows, in order.</summary>
        public List<AlertDialog> ShownDialogs { get; } = new();

        /// <summary>The permissions for which the phone would show the app's rationale before asking again.</summary>
        public ISet<string> PermissionsWithRationale { get; } = new HashSet<string>();

        /// <summary>The request codes of the system dialogs (resolutions) started for a result, in order.</summary>
        public List<int> ResolutionsStarted { get; } = new();
    }

    /// <summary>
    /// The notification manager of the phone: whether the user allows the app's notifications, the app's notification
    /// channels and the notifications it posted that are still shown (by id).
    /// </summary>
    public class NotificationManager : Java.Lang.Object
    {
        private readonly Dictionary<string, NotificationChannel> _channels = new();
        private readonly Dictionary<string, NotificationChannelGroup> _groups = new();
        private readonly Dictionary<int, Notification> _active = new();

        /// <summary>The app's notifications switch in the phone's settings (on after installing, as on Android below 13).</summary>
        public bool NotificationsEnabled { get; set; } = true;

        public bool AreNotificationsEnabled() => NotificationsEnabled;

        public NotificationChannel GetNotificationChannel(string channelId)
        {
            lock (_channels)
                return _channels.TryGetValue(channelId, out var channel) ? channel : null;
        }

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (_channels)
                _channels.TryAdd(channel.Id, channel);
        }

        public NotificationChannelGroup GetNotificationChannelGroup(string groupId)
        {
            lock (_groups)
                return _groups.TryGetValue(groupId, out var group) ? group : null;
        }

        public void CreateNotificationChannelGroup(NotificationChannelGroup group)
        {
            lock (_groups)
                _groups[group.Id] = group;
        }

        /// <summary>Shows (or replaces) the notification <paramref name="id"/>; not shown while the user turned notifications off.</summary>
        public void Notify(int id, Notification notification)
        {
            if (!NotificationsEnabled)
                return;
            lock (_active)
                _active[id] = notification;
        }

        public void Cancel(int id)
        {
            lock (_active)
                _active.Remove(id);
        }

        public List<Android.Service.Notification.StatusBarNotification> GetActiveNotifications()
        {
            lock (_active)
                return _active.Select(n => new Android.Service.Notification.StatusBarNotification(n.Key, n.Value)).ToList();
        }
    }

    public enum NotificationImportance
    {
        Default = 3,
        High = 4,
    }

    public enum NotificationVisibility
    {
        Public = 1,
    }

    [Flags]
    public enum NotificationDefaults
    {
        Sound = 1,
        Vibrate = 2,
    }

    [Flags]
    public enum PendingIntentFlags
    {
        Immutable = 0x4000000,
        UpdateCurrent = 0x8000000,
    }

    public sealed class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }

        public string Name { get; }

        public NotificationImportance Importance { get; }
    }

    public sealed class NotificationChannelGroup : Java.Lang.Object
    {
        public NotificationChannelGroup(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; }

        public string Name { get; }
    }

    /// <summary>A notification as built: what the shade shows and what tapping it or its buttons starts.</summary>
    public sealed class Notification : Java.Lang.Object
    {
        public const string CategoryCall = "call";

        public string ChannelId { get; internal set; }

        public string Title { get; internal set; }

        public string Text { get; internal set; }

        public string Group { get; internal set; }

        public string Category { get; internal set; }

        public int Visibility { get; internal set; }

        public int SmallIcon { get; internal set; }

        public Android.Graphics.Bitmap LargeIcon { get; internal set; }

        public bool Ongoing { get; internal set; }

        public bool AutoCancel { get; internal set; }

        public int Defaults { get; internal set; }

        public PendingIntent ContentIntent { get; internal set; }

        public List<(string Title, PendingIntent Intent)> Actions { get; } = new();
    }

    /// <summary>An intent the phone starts later for the app (an activity), with its request code.</summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        private PendingIntent(int requestCode, Android.Content.Intent intent)
        {
            RequestCode = requestCode;
            Intent = intent;
        }

        public int RequestCode { get; }

        public Android.Content.Intent Intent { get; }

        public static PendingIntent GetActivity(Android.Content.Context context, int requestCode, Android.Content.Intent intent, PendingIntentFlags flags) =>
            new(requestCode, intent);
    }

    /// <summary>A dialog the app shows: title, message and its two buttons.</summary>
    public class AlertDialog : Java.Lang.Object
    {
        private readonly Activity _activity;

        private AlertDialog(Activity activity, Builder builder)
        {
            _activity = activity;
            Title = builder.Title;
            Message = builder.Message;
            PositiveButton = builder.PositiveText;
            NegativeButton = builder.NegativeText;
            _positive = builder.Positive;
            _negative = builder.Negative;
        }

        private readonly EventHandler<Android.Content.DialogClickEventArgs> _positive;
        private readonly EventHandler<Android.Content.DialogClickEventArgs> _negative;

        public string Title { get; }

        public string Message { get; }

        public string PositiveButton { get; }

        public string NegativeButton { get; }

        public bool IsShowing { get; private set; }

        public void Show()
        {
            IsShowing = true;
            lock (_activity.ShownDialogs)
                _activity.ShownDialogs.Add(this);
        }

        /// <summary>The user presses the positive (true) or negative button; the dialog closes.</summary>
        public void Press(bool positive)
        {
            IsShowing = false;
            (positive ? _positive : _negative)?.Invoke(this, new Android.Content.DialogClickEventArgs(positive ? -1 : -2));
        }

        public class Builder : Java.Lang.Object
        {
            private readonly Activity _activity;

            public Builder(Activity activity) => _activity = activity;

            internal string Title { get; private set; }

            internal string Message { get; private set; }

            internal string PositiveText { get; private set; }

            internal string NegativeText { get; private set; }

            internal EventHandler<Android.Content.DialogClickEventArgs> Positive { get; private set; }

            internal EventHandler<Android.Content.DialogClickEventArgs> Negative { get; private set; }

            public Builder SetTitle(string title)
            {
                Title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                Message = message;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<Android.Content.DialogClickEventArgs> handler)
            {
                PositiveText = text;
                Positive = handler;
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<Android.Content.DialogClickEventArgs> handler)
            {
                NegativeText = text;
                Negative = handler;
                return this;
            }

            public AlertDialog Create() => new(_activity, this);
        }
    }
}

namespace Android.App.Usage
{
    public enum StandbyBucket
    {
        Active = 10,
        WorkingSet = 20,
        Frequent = 30,
        Rare = 40,
        Restricted = 45,
    }

    /// <summary>The phone's app usage statistics: the app's standby bucket.</summary>
    public sealed class UsageStatsManager : Java.Lang.Object
    {
        public StandbyBucket AppStandbyBucket { get; set; } = StandbyBucket.Active;
    }
}

namespace Android.Bluetooth
{
    public static class BluetoothStatusCodes
    {
        public const int FeatureSupported = 10;
        public const int FeatureNotSupported = 11;
    }

    public sealed class BluetoothManager : Java.Lang.Object
    {
        public BluetoothManager(BluetoothAdapter adapter) => Adapter = adapter;

        public BluetoothAdapter Adapter { get; }
    }

    /// <summary>
    /// The phone's Bluetooth adapter: whether its chip supports LE Audio and which profiles the system offers (settable;
    /// this phone has neither LE Audio nor the hearing aid profile).
    /// </summary>
    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        public bool LeAudioSupported { get; set; }

        public HashSet<ProfileType> Profiles { get; } = new();

        public int IsLeAudioSupported() => LeAudioSupported ? BluetoothStatusCodes.FeatureSupported : BluetoothStatusCodes.FeatureNotSupported;

        /// <summary>Binds the listener to the profile's proxy: false when the system does not offer the profile.</summary>
        public bool GetProfileProxy(Android.Content.Context context, IBluetoothProfileServiceListener listener, ProfileType profile)
        {
            if (!Profiles.Contains(profile))
            {
                return false;
            }

            listener.OnServiceConnected(profile, new ProfileProxy());
            return true;
        }

        public void CloseProfileProxy(ProfileType profile, IBluetoothProfile proxy)
        {
        }

        private sealed class ProfileProxy : Java.Lang.Object, IBluetoothProfile
        {
        }
    }

    public enum ProfileType
    {
        Headset = 1,
        A2dp = 2,
        HearingAid = 21,
        LeAudio = 22,
    }

    public interface IBluetoothProfile
    {
    }

    public interface IBluetoothProfileServiceListener
    {
        void OnServiceConnected(ProfileType profile, IBluetoothProfile proxy);

        void OnServiceDisconnected(ProfileType profile);
    }
}

namespace Android.Locations
{
    /// <summary>The phone's location service: whether location is switched on (settable).</summary>
    public sealed class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";

        public bool IsLocationEnabled { get; set; } = true;

        public bool IsProviderEnabled(string provider) => IsLocationEnabled;
    }
}

namespace Android.Net
{
    public enum RestrictBackgroundStatus
    {
        Disabled = 1,
        Whitelisted = 2,
        Enabled = 3,
    }

    /// <summary>The phone's connectivity service: whether the user restricts the app's background data (settable).</summary>
    public sealed class ConnectivityManager : Java.Lang.Object
    {
        public RestrictBackgroundStatus RestrictBackgroundStatus { get; set; } = RestrictBackgroundStatus.Disabled;
    }

    /// <summary>An URI.</summary>
    public sealed class Uri : Java.Lang.Object
    {
        private readonly string _text;

        private Uri(string text) => _text = text;

        public static Uri Parse(string text) => new(text);

        public static Uri FromFile(Java.IO.File file) => new(new System.Uri(file.AbsolutePath).AbsoluteUri);

        /// <summary>The decoded path of the URI.</summary>
        public string Path => System.Uri.UnescapeDataString(new System.Uri(_text).AbsolutePath);

        public static Uri FromParts(string scheme, string ssp, string fragment) =>
            new($"{scheme}:{ssp}{(fragment == null ? string.Empty : "#" + fragment)}");

        public override string ToString() => _text;
    }
}

namespace Android.Provider
{
    /// <summary>The actions that open the phone's settings pages.</summary>
    public static class Settings
    {
        public const string ActionSettings = "android.settings.SETTINGS";
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
        public const string ActionManageAllApplicationsSettings = "android.settings.MANAGE_ALL_APPLICATIONS_SETTINGS";
        public const string ActionBluetoothSettings = "android.settings.BLUETOOTH_SETTINGS";
    }
}

namespace Android.Content.PM
{
    /// <summary>The phone's package manager: the launch intent of the app (its launcher activity).</summary>
    public sealed class PackageManager : Java.Lang.Object
    {
        private readonly string _appPackage;

        internal PackageManager(string appPackage) => _appPackage = appPackage;

        public Android.Content.Intent GetLaunchIntentForPackage(string packageName) =>
            packageName == _appPackage ? new Android.Content.Intent(Android.Content.Intent.ActionMain).SetPackage(packageName) : null;
    }
}

namespace Android.Service.Notification
{
    /// <summary>A notification shown in the phone's notification shade.</summary>
    public sealed class StatusBarNotification : Java.Lang.Object
    {
        public StatusBarNotification(int id, Android.App.Notification notification)
        {
            Id = id;
            Notification = notification;
        }

        public int Id { get; }

        public Android.App.Notification Notification { get; }
    }
}

namespace Android.Graphics
{
    public sealed class Rect : Java.Lang.Object
    {
        public Rect(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Left { get; }

        public int Top { get; }

        public int Right { get; }

        public int Bottom { get; }
    }

    public sealed class Bitmap : Java.Lang.Object
    {
        private Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }

        public static Bitmap CreateBitmap(int width, int height, Config config) => new(width, height);

        public sealed class Config : Java.Lang.Object
        {
            public static Config Argb8888 { get; } = new();
        }
    }

    public sealed class Canvas : Java.Lang.Object
    {
        public Canvas(Bitmap bitmap) => Bitmap = bitmap;

        public Bitmap Bitmap { get; }

        public int Width => Bitmap.Width;

        public int Height => Bitmap.Height;
    }
}

namespace Android.Graphics.Drawables
{
    /// <summary>A drawable of the app's resources, at its own size.</summary>
    public sealed class Drawable : Java.Lang.Object
    {
        public Drawable(int intrinsicWidth, int intrinsicHeight)
        {
            IntrinsicWidth = intrinsicWidth;
            IntrinsicHeight = intrinsicHeight;
        }

        public int IntrinsicWidth { get; }

        public int IntrinsicHeight { get; }

        public Android.Graphics.Rect Bounds { get; set; }

        public void Draw(Android.Graphics.Canvas canvas)
        {
        }
    }
}
