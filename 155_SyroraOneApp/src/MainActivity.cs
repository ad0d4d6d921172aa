/*
 * Hosts the MAUI UI as the launcher activity, fixed to portrait and launched as a single task, and
 * receives verified https app links for the declared host and path prefix. Android delivers the
 * listed configuration changes to the running activity instead of recreating it. The activity caps
 * the system font scale before its context is attached. It feeds one connectivity performance
 * measurement at create, resume and stop, and forwards window focus changes to a delegate that the
 * lifecycle setup registers after creation.
 */
#nullable enable
#pragma warning disable CA1416 // Validate platform compatibility

using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Lib.Diagnostics.Contracts.Sensors;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using AndroidActivity = Android.App.Activity;

namespace Syrora.OneApp;

/// <summary>
/// Represents the main entry point for the application.
/// </summary>
[Activity(
    Theme = "@style/SplashTheme",
    MainLauncher = true,
    ResizeableActivity = false,
    ScreenOrientation = ScreenOrientation.Portrait,
    ConfigurationChanges = ConfigChanges.Locale |
        ConfigChanges.Orientation |
        ConfigChanges.UiMode |
        ConfigChanges.ScreenLayout |
        ConfigChanges.SmallestScreenSize |
        ConfigChanges.Density |
        ConfigChanges.LayoutDirection,
    LaunchMode = LaunchMode.SingleTask
)]
[IntentFilter(new[] { Android.Content.Intent.ActionView },
    AutoVerify = true,
    Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable },
    DataScheme = "https",
    DataHost = "test-link.account.example",
    DataPathPrefix = "/BelmerexApp/android")]
public sealed class MainActivity : MauiAppCompatActivity
{
    // Upper bound for the font scale. For example, a system scale of 2.0 becomes 1.6, while 1.3 is
    // kept.
    private const float MaxFontScale = 1.6f;
    private IPerformanceMeasurementService? _performanceMeasurementService;
    // Set by the OnPostCreate lifecycle handler. Until then it is null, and focus changes go only
    // to the base class.
    private Action<bool>? _focusChangeDelegate;

    public void RegisterFocusChangeDelegate(Action<bool> focusChangeDelegate)
        => _focusChangeDelegate = focusChangeDelegate;

    public override void OnCreate(Bundle? savedInstanceState, PersistableBundle? persistentState)
    {
        // Services may not exist yet at this point. In that case the step is skipped, and OnResume
        // repeats the lookup.
        _performanceMeasurementService = MainApplication.RegisteredServices?.GetService<IPerformanceMeasurementService>();
        // Should be the best circumference for the main activity performance measurement, even though it will not be visible to the user.
        _performanceMeasurementService?
            .StartOrContinueMeasurement(ConnectivityPerformanceSensor.SensorName, ConnectivityPerformanceSensor.SensorId)
            .RecordStep("App started (MainActivity)");

        base.OnCreate(savedInstanceState, persistentState);
    }

    public override void OnWindowFocusChanged(bool hasFocus)
    {
        _focusChangeDelegate?.Invoke(hasFocus);
        base.OnWindowFocusChanged(hasFocus);
    }

    protected override void OnDestroy()
    {
        // Dropping the delegate stops focus forwarding after destruction and releases the event
        // sender it captures.
        _focusChangeDelegate = null;
        base.OnDestroy();
    }

    protected override void AttachBaseContext(Context? baseContext)
    {
        // AttachBaseContext runs before OnCreate, so the capped scale applies to everything the
        // activity inflates. A context without resources or configuration is attached unchanged.
        if (baseContext?.Resources?.Configuration is { } configuration)
        {
            var updatedConfig = LimitFontScale(configuration);
            baseContext = baseContext.CreateConfigurationContext(updatedConfig);
        }

        base.AttachBaseContext(baseContext);
    }

    private Configuration LimitFontScale(Configuration config)
    {
        // Copies the configuration so that only FontScale differs from the system instance.
        return new Configuration(config)
        {
            FontScale = Math.Min(config.FontScale, MaxFontScale)
        };
    }

    protected override void OnResume()
    {
        var sessionStateTracker = MainApplication.RegisteredServices?.GetService<ISessionStateTracker>();
        // The measurement is finished here only when some session status is exactly
        // ActivatedStatus. Otherwise it stays open.
        if (sessionStateTracker?.CurrentState.AnyStatusIsExactly(typeof(ActivatedStatus)) == true)
        {
            // Fills in the service if OnCreate ran before the services existed.
            _performanceMeasurementService ??= MainApplication.RegisteredServices?.GetService<IPerformanceMeasurementService>();

            _performanceMeasurementService?
                .StartOrContinueMeasurement(ConnectivityPerformanceSensor.SensorName, ConnectivityPerformanceSensor.SensorId)
                .RecordStep("App resumed - Sound Control activated")?
                .Finish();
        }
        base.OnResume();
    }

    protected override void OnStop()
    {
        // Looks up the measurement under the same sensor name and id as OnCreate and disposes it.
        // A measurement that OnResume did not finish therefore ends when the activity stops.
        _performanceMeasurementService?
            .StartOrContinueMeasurement(ConnectivityPerformanceSensor.SensorName, ConnectivityPerformanceSensor.SensorId)
            .Dispose();

        base.OnStop();
    }
}
