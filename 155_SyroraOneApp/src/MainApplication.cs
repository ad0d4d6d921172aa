/*
 * Starts a connectivity timer as soon as the process creates the application object. Once MAUI has
 * built its services in OnCreate, the elapsed time is recorded as the first measurement step.
 * Three unhandled-exception sources are hooked to a fatal log entry. Every configuration change
 * reapplies the app theme, and a locale change switches the process cultures and restarts the app
 * through the startup facade. RegisteredServices is null until the MAUI application handler
 * exists, so every lookup here tolerates its absence.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Runtime;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Lib.Diagnostics.Contracts.Sensors;
using Syrora.OneApp.Lib.UI.AppLifetime;
using Syrora.OneApp.Lib.UI.AppThemes;
using Syrora.OneApp.Lib.UI.Core.AppThemes;
using Syrora.OneApp.Module.Contracts.Startup;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;

namespace Syrora.OneApp;

[Application]
public sealed class MainApplication : MauiApplication
{
    /// <summary>
    /// The constructor runs before OnCreate, so this is the earliest point to start the timer that
    /// OnCreate reads.
    /// </summary>
    public MainApplication(nint handle, JniHandleOwnership ownership) : base(handle, ownership) => ConnectivityPerformanceTimer.Start();

    public static IServiceProvider? RegisteredServices => Microsoft.Maui.Controls.Application.Current?.Handler?.MauiContext?.Services;

    public override void OnCreate()
    {
        base.OnCreate();

        // Hooked after base.OnCreate, so exceptions raised before this call are not logged by
        // these handlers.
        ListenForUnhandledExceptions();

        // Record elapsed from app process start to post-MauiApplication.OnCreate.
        RegisteredServices?
            .GetService<IPerformanceMeasurementService>()?
            .StartOrContinueMeasurement(ConnectivityPerformanceSensor.SensorName, ConnectivityPerformanceSensor.SensorId, ConnectivityPerformanceTimer.Elapsed())
            .RecordStep("App started (Application)");
    }

    public override void OnConfigurationChanged(global::Android.Content.Res.Configuration newConfig)
    {
        base.OnConfigurationChanged(newConfig);

        ThemeRestoringOnConfigurationChanged(newConfig);

        // Takes the first preferred locale as a BCP 47 tag. If there is none, or the tag equals
        // the current culture name in an ordinal, case-sensitive comparison, the method returns.
        // For example, "de-DE" against "en-US" leads to a restart.
        var newLanguage = newConfig.Locales.Get(0)?.ToLanguageTag();

        if (newLanguage is null || newLanguage.Equals(Thread.CurrentThread.CurrentCulture.Name))
        {
            return;
        }

        OnLanguageChange(newLanguage);
    }

    private static void ThemeRestoringOnConfigurationChanged(
        global::Android.Content.Res.Configuration newConfig)
    {
        var updatedThemeChoice = newConfig.ExtractAppTheme();

        RegisteredServices?.GetService<IRuntimeThemeRestorer>()?.EnsureAppThemeApplied(updatedThemeChoice);
    }

    private static void OnLanguageChange(string newLanguage)
    {
        SetCurrentCultureInfo(new CultureInfo(newLanguage));
        RestartApp();
    }

    private static void RestartApp()
    {
        var startup = RegisteredServices?.GetService<IStartupFacade>();
        startup?.Restart();
    }

    /// <summary>
    /// Sets the cultures of the calling thread and the process defaults, so threads created
    /// afterwards also start with the new culture.
    /// </summary>
    private static void SetCurrentCultureInfo(CultureInfo cultureInfo)
    {
        Thread.CurrentThread.CurrentCulture = cultureInfo;
        Thread.CurrentThread.CurrentUICulture = cultureInfo;
        CultureInfo.DefaultThreadCurrentCulture = cultureInfo;
        CultureInfo.DefaultThreadCurrentUICulture = cultureInfo;
    }

    protected override MauiApp CreateMauiApp() => Setup.MauiProgram.CreateMauiApp();

    private void ListenForUnhandledExceptions()
    {
        // Wraps thrown objects that are not exceptions, so the logger always gets an Exception
        // whose message includes the object's text.
        AppDomain.CurrentDomain.UnhandledException += (_, args) => LogException
            (args.ExceptionObject as Exception ?? new Exception($"Unknown exception Type ({args.ExceptionObject})"));
        TaskScheduler.UnobservedTaskException += (_, args) => LogException(args.Exception);
        AndroidEnvironment.UnhandledExceptionRaiser += (_, args) => LogException(args.Exception);
    }

    private void LogException(Exception exception)
    {
        // Nothing is logged if the services or the logger cannot be resolved. None of the handlers
        // marks the exception as handled.
        RegisteredServices?.GetService<IAppLogger<MauiApplication>>()?.Fatal(exception, "[UnhandledException]");
    }
}
