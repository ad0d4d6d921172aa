/*
 * Reports the application's requested theme to the UI event logger once at start and again on each
 * theme change. The platform AppTheme is mapped to an OS theme value and an app theme value. Start
 * sends the first event before subscribing to RequestedThemeChanged on the current Application,
 * and Dispose removes that handler. Both steps do nothing when no Application is current.
 */
namespace Syrora.OneApp.Module.Startup.UI.Theme;

using System;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.UI;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.UI.Models;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

public sealed class ThemeEventAnalyticsLogger : IAppStartService, IDisposable
{
    private readonly IUIEventLogger _uiEventLogger;
    private readonly IAppLogger<ThemeEventAnalyticsLogger> _logger;

    /// <summary>
    /// App is read again on each access, so Dispose unsubscribes from whichever Application is
    /// current then, which need not be the one Start subscribed to.
    /// </summary>
    private Application? App => Application.Current;

    public ThemeEventAnalyticsLogger(
        IUIEventLogger uiEventLogger,
        IAppLogger<ThemeEventAnalyticsLogger> logger)
    {
        _uiEventLogger = uiEventLogger;
        _logger = logger;
    }

    public void Dispose()
    {
        if (App != null)
        {
            App.RequestedThemeChanged -= this.CurrentOnRequestedThemeChanged;
        }
    }

    public void Start()
    {
        this.SendThemeChangedEvent(ThemeEventTriggerSource.AppStart);
        this.SubscribeOnThemeChanges();
    }

    private void SubscribeOnThemeChanges()
    {
        if (App != null)
        {
            App.RequestedThemeChanged += this.CurrentOnRequestedThemeChanged;
        }
    }

    private void CurrentOnRequestedThemeChanged(object sender, AppThemeChangedEventArgs e) => this.SendThemeChangedEvent(ThemeEventTriggerSource.ThemeChanged);

    private void SendThemeChangedEvent(ThemeEventTriggerSource triggerSource)
    {
        // With no current Application, requestedTheme is null, and the mappings fall through to
        // Unknown and Default.
        var requestedTheme = App?.RequestedTheme;

        var osThemeType = this.MapUserAppThemeToOsThemeType(requestedTheme);
        var appThemeType = this.MapUserAppThemeToAppThemeType(requestedTheme);

        _uiEventLogger.LogThemeEvent(
            appThemeType,
            osThemeType,
            triggerSource);

        _logger.Debug($"ThemeEvent sent: AppThemeName={appThemeType}, OSThemeName={osThemeType}, ThemeTriggeredBy={triggerSource}");
    }

    private OsThemeType MapUserAppThemeToOsThemeType(AppTheme? osAppTheme)
    {
        return osAppTheme switch
        {
            AppTheme.Unspecified => OsThemeType.Unknown,
            AppTheme.Dark => OsThemeType.Dark,
            AppTheme.Light => OsThemeType.Light,
            _ => OsThemeType.Unknown
        };
    }

    private AppThemeType MapUserAppThemeToAppThemeType(AppTheme? osAppTheme)
    {
        // Comparing with true makes a missing Application count as unsupported; unless this reads
        // true, every theme maps to Default.
        var isDarkModeSupported = App?.GetResource<bool>("IsDarkModeSupported") == true;

        // For example, Dark with support gives Dark, Dark without support gives Default, and
        // Unspecified gives Default either way.
        return osAppTheme switch
        {
            AppTheme.Unspecified when !isDarkModeSupported => AppThemeType.Default,
            AppTheme.Dark when isDarkModeSupported => AppThemeType.Dark,
            AppTheme.Light when isDarkModeSupported => AppThemeType.Light,
            _ => AppThemeType.Default
        };
    }
}
