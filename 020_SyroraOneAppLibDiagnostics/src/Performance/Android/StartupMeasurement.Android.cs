using Android.Runtime;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Microsoft.Maui.LifecycleEvents;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Activity = Android.App.Activity;
using Process = Android.OS.Process;
using SystemClock = Android.OS.SystemClock; 

namespace Syrora.OneApp.Lib.Diagnostics.Performance.Android;

/// <summary>
/// StartupMeasurement - contains application startup time measurement
/// </summary>
public static class StartupMeasurement
{
    private static ApplicationStartType? StartType; // It is test how app was started (cold/hot/suspend)
    private static Stopwatch? Stopwatch; // The stopwatch for In-app time measurement
    private static TimeSpan? OnCreateTime; // Time time between creating activity and creating stopwatch
    private static TimeSpan? OnResumeTime; // Time time between resuming activity and creating stopwatch
    private static TimeSpan? OnStartTime; // Time time between start activity and creating stopwatch
    private static TimeSpan? OnStopTime;
    private static TimeSpan? ProcessStartTime; // The time between starting a process and creating a stopwatch
    private static TimeSpan? ScreenDisplayedTime; // The time between the stopwatch creation and the postponed screen attached in steps

    /// <summary>
    /// A new Lazy is built on every access, so each read resolves the service from Splat again
    /// rather than caching it.
    /// </summary>
    private static Lazy<IApplicationStartMeasurementService> ApplicationStartMeasurementService =>
        new(() => Splat.Locator.Current.GetService<IApplicationStartMeasurementService>());

    /// <summary>
    /// Initialize - It should be called at the application startup (ex. CrossAppLib.Intialize())
    /// </summary>
    /// <param name="androidLifecycleBuilder">Android lifecycle helper</param>
    public static void Initialize(IAndroidLifecycleBuilder androidLifecycleBuilder)
    {
        Stopwatch = new Stopwatch();
        Stopwatch.Start();
        // Adds the time the process ran before this call, so all later stopwatch readings can be
        // offset onto the process start.
        ProcessStartTime = TimeSpan.FromMilliseconds(SystemClock.ElapsedRealtime() - Process.StartElapsedRealtime);
        // Set here so that the first lifecycle callback keeps Unknown instead of claiming its own
        // start type for this launch.
        StartType ??= ApplicationStartType.Unknown;

        androidLifecycleBuilder.OnCreate(OnActivityCreated);
        androidLifecycleBuilder.OnResume(OnActivityResumed);
        androidLifecycleBuilder.OnStop(OnActivityStopped);
        androidLifecycleBuilder.OnStart(OnActivityStart);

        // Exposes the method to callers that only see the wrapper; call Initialize before they
        // report a displayed screen.
        StartupMeasurementWrapper.RegisterDisplayedScreen = RegisterDisplayedScreen;
    }

    /// <summary>
    /// RegisterDisplayedScreen - Registrate beginning of the first application activity displaying. Static application method. Please call it after the first activity show. If ther is some asynchronous objects loading - try to await the loading end and only in that case call this method
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public static void RegisterDisplayedScreen()
    {
        ScreenDisplayedTime = Stopwatch?.Elapsed;
        FinishMeasurement();
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    private static void OnActivityStart(Activity activity)
    {
        // Only the first start per measurement counts; the fields are cleared again in
        // FinishMeasurement, which reopens them for the next launch.
        if (OnStartTime != null)
        {
            return;
        }

        // Restarts the stopwatch after a Reset, so a warm start measures from this callback rather
        // than from zero.
        Stopwatch?.Start();
        OnStartTime = Stopwatch?.Elapsed;
        if (StartType == null)
        {
            StartType = ApplicationStartType.ApplicationActivityStart;
        }
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    private static void OnActivityCreated(Activity activity, global::Android.OS.Bundle? savedInstanceState)
    {
        if (OnCreateTime != null)
        {
            return;
        }

        Stopwatch?.Start();
        OnCreateTime = Stopwatch?.Elapsed;
        if (StartType == null)
        {
            StartType = ApplicationStartType.ApplicationActivityCreate;
        }
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    private static void OnActivityResumed(Activity activity)
    {
        // A null StartType means no measurement is open, so resumes after a finished one are
        // ignored.
        if (OnResumeTime != null || StartType == null)
        {
            return;
        }

        OnResumeTime = Stopwatch?.Elapsed;
        // A start without a create has no screen to wait for, so the resume ends the measurement.
        if (StartType == ApplicationStartType.ApplicationActivityStart)
        {
            FinishMeasurement();
        }
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    private static void OnActivityStopped(Activity activity)
    {
        if (OnStopTime != null)
        {
            return;
        }

        OnStopTime = Stopwatch?.Elapsed;
    }

    /// <summary>
    /// Sums each stopwatch reading with the process offset; for example, with a process offset of
    /// 300 ms and a resume at 450 ms, the reported resume time is 750 ms.
    /// </summary>
    private static void FinishMeasurement()
    {
        if (StartType == null)
        {
            return;
        }

        var processStartTime = ProcessStartTime ?? TimeSpan.Zero;

        // Adding a TimeSpan to a null TimeSpan? gives null, so steps that never happened drop out
        // below.
        Dictionary<string, TimeSpan?> measurements = new()
        {
            { "Process started", ProcessStartTime },
            { "Activity created", OnCreateTime + processStartTime },
            { "Activity started", OnStartTime + processStartTime },
            { "Activity resumed", OnResumeTime + processStartTime },
            { "Activity stopped", OnStopTime + processStartTime },
            { "Screen attached", ScreenDisplayedTime + processStartTime }
        };

        var applicationStartTime = measurements
            .Where(x => x.Value != null)
            .ToDictionary(x => x.Key, x => x.Value!.Value);

        // Reporting failures are swallowed so that startup timing can never crash the app.
        try
        {
            ApplicationStartMeasurementService.Value.RegisterApplicationStart(StartType.Value, applicationStartTime);
        }
        catch
        {
            // ignore
        }
        finally
        {
            // All state is cleared even on failure, so the next warm start begins a new
            // measurement.
            StartType = null;
            OnCreateTime = null;
            OnStartTime = null;
            OnResumeTime = null;
            ProcessStartTime = null;
            ScreenDisplayedTime = null;
            OnStopTime = null;
            Stopwatch?.Reset();
        }
    }
}
