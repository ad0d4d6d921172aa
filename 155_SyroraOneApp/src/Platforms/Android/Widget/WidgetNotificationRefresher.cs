/*
 * Rebuilds the foreground-service notification from the widget state, choosing one of three
 * presentations. When either side is connected, it shows the custom collapsed and expanded layouts
 * from IWidgetRemoteViewBuilder. When each known side is charging or charged, it shows a charging
 * or charged subtext. Otherwise it shows a disconnected subtext. These last two use the content
 * text provider's text as big text. Each branch first recolors the notification to the system
 * theme on Android versions below 10.
 */
using System;
using static AndroidX.Core.App.NotificationCompat;
using Syrora.OneApp.Lib.UI.Core.AppThemes;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Data;
using Syrora.OneApp.Platforms.Android.Widget.AppState;

namespace Syrora.OneApp.Platforms.Android.Widget;

public sealed class WidgetNotificationRefresher : IWidgetNotificationRefresher
{
    private readonly ILocalizer _localizer;
    private readonly IWidgetContentTextProvider _widgetContentTextProvider;
    private readonly IWidgetRemoteViewBuilder _widgetRemoteViewBuilder;
    private readonly IThemeUpdater _themeUpdater;
    /// <summary>
    /// Colors passed to SetColor for the light and dark system theme on Android versions below 10.
    /// </summary>
    private const int LightBackgroundColor = -520093697;
    private const int DarkBackgroundColor = -534765536;

    public WidgetNotificationRefresher(ILocalizer localizer, IWidgetContentTextProvider widgetContentTextProvider,
        IWidgetRemoteViewBuilder widgetRemoteViewBuilder, IThemeUpdater themeUpdater)
    {
        _localizer = localizer;
        _widgetContentTextProvider = widgetContentTextProvider;
        _widgetRemoteViewBuilder = widgetRemoteViewBuilder;
        _themeUpdater = themeUpdater;
    }

    /// <summary>
    /// Actions are cleared first so none added earlier to this builder remain; one branch then
    /// configures the builder and it is built.
    /// </summary>
    public global::Android.App.Notification Handle(WidgetState watchState, Builder notificationBuilder)
    {
        notificationBuilder.ClearActions();

        // A null state, or one where neither side's connection is known, falls to the disconnected
        // presentation.
        if (watchState != null && (watchState.LeftConnectionState != null || watchState.RightConnectionState != null))
        {
            // Connected on either side wins. The charger case needs each side to be null, Charging
            // or ChargingCompleted, with at least one known per the outer check. Any other mix,
            // such as one side Disconnected, is shown as disconnected.
            if (watchState.AnyStatusIs(WatchConnectionState.Connected))
            {
                HandleConnectedState(watchState, notificationBuilder);
            }
            else if (watchState.LeftConnectionState is
                         null or WatchConnectionState.Charging or WatchConnectionState.ChargingCompleted &&
                     watchState.RightConnectionState is
                         null or WatchConnectionState.Charging or WatchConnectionState.ChargingCompleted)
            {
                HandleInChargerState(watchState, notificationBuilder);
            }
            else
            {
                HandleDisconnectedState(watchState, notificationBuilder);
            }
        }
        else
        {
            HandleDisconnectedState(watchState, notificationBuilder);
        }

        return notificationBuilder.Build();
    }

    private void HandleInChargerState(WidgetState watchState, Builder notificationBuilder)
    {
        RefreshBackgroundForOldAndroid(notificationBuilder);

        // Charging on any side takes priority over charged.
        string key = watchState.AnyStatusIs(WatchConnectionState.Charging)
            ? "AndroidForegroundService_Notification_Charging"
            : "AndroidForegroundService_Notification_Charged";

        // On Android 10 and above the default content views are created from the builder; below
        // that these setters receive null.
        notificationBuilder
            .SetCustomContentView(GetDefaultContentView(notificationBuilder))?
            .SetCustomBigContentView(GetDefaultBigContentView(notificationBuilder))?
            .SetSubText(_localizer.GetString(key))?
            .SetStyle(new BigTextStyle().BigText(_widgetContentTextProvider.GetContentText(watchState)));
    }

    private void HandleConnectedState(WidgetState watchState, Builder notificationBuilder)
    {
        notificationBuilder.SetSubText(_localizer.GetString(""));
        WidgetViews widgetViews = _widgetRemoteViewBuilder.BuildRemoteViews(watchState);

        RefreshBackgroundForOldAndroid(notificationBuilder);
        // The decorated style keeps the system notification header around the custom layouts.
        notificationBuilder.SetStyle(new AndroidX.Core.App.NotificationCompat.DecoratedCustomViewStyle());
        notificationBuilder.SetCustomContentView(widgetViews.CollapsedLayout);
        notificationBuilder.SetCustomBigContentView(widgetViews.ExpandedLayout);
    }

    private void HandleDisconnectedState(WidgetState watchState, Builder notificationBuilder)
    {
        RefreshBackgroundForOldAndroid(notificationBuilder);

        notificationBuilder
            .SetCustomContentView(GetDefaultContentView(notificationBuilder))?
            .SetCustomBigContentView(GetDefaultBigContentView(notificationBuilder))?
            .SetSubText(_localizer.GetString("AndroidForegroundService_Notification_Disconnected"))?
            .SetStyle(new BigTextStyle().BigText(_widgetContentTextProvider.GetContentText(watchState)));
    }

    /// <summary>
    /// True from Android 10 (API 29) upward, since SdkInt must exceed P (API 28).
    /// </summary>
    private bool ShouldUseDefaultContent =>
        global::Android.OS.Build.VERSION.SdkInt > global::Android.OS.BuildVersionCodes.P;

    private global::Android.Widget.RemoteViews? GetDefaultContentView(Builder notificationBuilder) =>
        ShouldUseDefaultContent ? notificationBuilder.CreateContentView() : null;

    private global::Android.Widget.RemoteViews? GetDefaultBigContentView(Builder notificationBuilder) =>
        ShouldUseDefaultContent ? notificationBuilder.CreateBigContentView() : null;

    /// <summary>
    /// In older Android versions, notification background is set to white or black periodically, causing the rest of the content to become not readable.
    /// This bypasses that.
    /// </summary>
    private void RefreshBackgroundForOldAndroid(Builder notificationBuilder)
    {
        // Android 10 and above return here, the same threshold as ShouldUseDefaultContent.
        if (OperatingSystem.IsAndroidVersionAtLeast((int)global::Android.OS.BuildVersionCodes.Q))
        {
            return;
        }

        var themeOption = _themeUpdater.GetSystemTheme();
        // An unrecognized theme gives color 0.
        int backgroundColor =
            themeOption switch
            {
                ThemeChoice.Light => LightBackgroundColor,
                ThemeChoice.Dark => DarkBackgroundColor,
                _ => 0,
            };

        notificationBuilder.SetColor(backgroundColor);
        notificationBuilder.SetColorized(true);
    }
}
