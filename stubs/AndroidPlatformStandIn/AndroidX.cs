// Stand-in for the Android platform APIs: the AndroidX (Jetpack) types the app's Android classes call.
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace AndroidX.Core.App
{
    /// <summary>The compat view of the phone's notification manager.</summary>
    public sealed class NotificationManagerCompat : Java.Lang.Object
    {
        private readonly Android.App.NotificationManager _manager;

        private NotificationManagerCompat(Android.App.NotificationManager manager) => _manager = manager;

        public static NotificationManagerCompat From(Android.Content.Context context) =>
            new(context.GetSystemService(Android.Content.Context.NotificationService) as Android.App.NotificationManager);

        public bool AreNotificationsEnabled() => _manager?.AreNotificationsEnabled() ?? true;
    }

    public static class ActivityCompat
    {
        /// <summary>Whether the phone would have the app explain the permission before asking for it again.</summary>
        public static bool ShouldShowRequestPermissionRationale(Android.App.Activity activity, string permission) =>
            activity.PermissionsWithRationale.Contains(permission);
    }
}

namespace AndroidX.Work
{
    /// <summary>The app's background work manager on the phone (one per app).</summary>
    public sealed class WorkManager : Java.Lang.Object
    {
        private static readonly ConditionalWeakTable<string, WorkManager> Managers = new();

        public static WorkManager GetInstance(Android.Content.Context context) => Managers.GetValue(context.PackageName ?? string.Empty, _ => new WorkManager());
    }
}

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public abstract class Style : Java.Lang.Object
        {
            internal abstract string Text { get; }
        }

        public sealed class BigTextStyle : Style
        {
            private string _text;

            internal override string Text => _text;

            public BigTextStyle BigText(string text)
            {
                _text = text;
                return this;
            }
        }

        /// <summary>Builds a notification of a channel.</summary>
        public sealed class Builder : Java.Lang.Object
        {
            private readonly Android.App.Notification _notification = new();

            public Builder(Android.Content.Context context, string channelId) => _notification.ChannelId = channelId;

            public Builder SetSmallIcon(int icon)
            {
                _notification.SmallIcon = icon;
                return this;
            }

            public Builder SetLargeIcon(Android.Graphics.Bitmap icon)
            {
                _notification.LargeIcon = icon;
                return this;
            }

            public Builder SetGroup(string group)
            {
                _notification.Group = group;
                return this;
            }

            public Builder SetCategory(string category)
            {
                _notification.Category = category;
                return this;
            }

            public Builder SetVisibility(int visibility)
            {
                _notification.Visibility = visibility;
                return this;
            }

            public Builder SetContentTitle(Java.Lang.ICharSequence title)
            {
                _notification.Title = title?.ToString();
                return this;
            }

            public Builder SetStyle(Style style)
            {
                _notification.Text = style?.Text;
                return this;
            }

            public Builder SetOngoing(bool ongoing)
            {
                _notification.Ongoing = ongoing;
                return this;
            }

            public Builder SetAutoCancel(bool autoCancel)
            {
                _notification.AutoCancel = autoCancel;
                return this;
            }

            public Builder SetDefaults(int defaults)
            {
                _notification.Defaults = defaults;
                return this;
            }

            public Builder SetContentIntent(Android.App.PendingIntent intent)
            {
                _notification.ContentIntent = intent;
                return this;
            }

            /// <summary>
            /// The icon argument is dropped and only the title and intent are kept, whereas
            /// AndroidX stores the icon with each action.
            /// </summary>
            public Builder AddAction(int icon, string title, Android.App.PendingIntent intent)
            {
                _notification.Actions.Add((title, intent));
                return this;
            }

            /// <summary>
            /// Each call hands back the same notification object, so a setter called after Build
            /// also changes notifications already built, unlike AndroidX, which makes a new
            /// notification on each build.
            /// </summary>
            public Android.App.Notification Build() => _notification;
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        /// <summary>The drawable <paramref name="id"/> of the app's resources (drawn at 96x96); Android throws for an unknown id.</summary>
        public static Android.Graphics.Drawables.Drawable GetDrawable(Android.Content.Context context, int id) =>
            id != 0 ? new Android.Graphics.Drawables.Drawable(96, 96)
                : throw new Android.Content.Res.Resources.NotFoundException($"Resource ID #0x{id:x}");
    }
}

namespace AndroidX.Core.Text
{
    /// <summary>
    /// FromHtml ignores its flags and removes every tag outright, so a &lt;br&gt; or &lt;/p&gt;
    /// gives no line break, whereas Android turns such tags into newlines and styled spans.
    /// </summary>
    public static class HtmlCompat
    {
        /// <summary>The text of an HTML fragment (its markup as spans: here the plain text).</summary>
        public static Java.Lang.ICharSequence FromHtml(string source, int flags) =>
            new Java.Lang.String(System.Net.WebUtility.HtmlDecode(Regex.Replace(source ?? string.Empty, "<[^>]*>", string.Empty)));
    }
}
