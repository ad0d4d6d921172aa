/*
 * Adds the Android-specific part of the MAUI setup. ConfigureNativeSetup registers native
 * lifecycle handlers for Firebase, startup measurement, app lifetime events, MSAL sign-in, back
 * navigation, deep links, popup cleanup, battery-optimization results and the foreground service.
 * Several helpers add separate handlers to the same event, such as OnCreate, OnPostCreate or
 * OnActivityResult, in the order of these calls. Services are resolved from the running MAUI
 * application when an event fires, because they do not exist while the builder is being
 * configured.
 */
#nullable enable
#pragma warning disable CA1416 // Validate platform compatibility

using System;
using AndroidX.Activity;
using AndroidX.Lifecycle;
using Android.App;
using Android.Content;
using Android.OS;
using Syrora.OneApp.Lib.Diagnostics.Performance.Android;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Battery;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink.Parameter;
using Syrora.OneApp.Lib.MobileDevice.Shared.Deeplinks;
using Syrora.OneApp.Lib.UI.AppLifetime;
using Syrora.OneApp.Platforms.Android.Foreground;
using Syrora.OneApp.Platforms.Android.Handlers;
using Firebase;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Identity.Client;
using Microsoft.Maui;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.LifecycleEvents;
using Microsoft.Maui.LifecycleEvents.AndroidLifecycle;
using Mopups.Services;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Microsoft.Maui.Controls;
using Activity = Android.App.Activity;
using Application = Android.App.Application;

namespace Syrora.OneApp.Setup;

public static partial class MauiProgram
{
    private static IServiceProvider? RegisteredServices => Microsoft.Maui.Controls.Application.Current?.Handler?.MauiContext?.Services;

    private static MauiAppBuilder ConfigureNativeSetup(this MauiAppBuilder builder)
    {
        builder.ConfigureLifecycleEvents(events =>
        {
            events.AddAndroid(nativeEvents =>
            {
                ConfigureFirebase(nativeEvents);

                ConfigureEarlyPerformance(nativeEvents);

                ConfigureLifecycleEvents(nativeEvents);

                ConfigureMsal(nativeEvents);

                ConfigureBackPressedCallback(nativeEvents);

                ConfigureDeepLinks(nativeEvents);

                ConfigurePopupClosure(nativeEvents);

                ConfigureBatteryOptimizations(nativeEvents);

                StartForegroundService(nativeEvents);
            });
        });

        return builder;
    }

    private static void ConfigureBatteryOptimizations(IAndroidLifecycleBuilder nativeEvents)
    {
        // Forwards every activity result with only its request code. The result code and data are
        // ignored.
        nativeEvents.OnActivityResult((Activity activity, int requestCode, Result resultCode, Intent? data) =>
        {
            RegisteredServices?.GetService<IIgnoreBatteryOptimizationResultHandler>()?.SetResult(requestCode);
        });
    }

    private static void ConfigureDeepLinks(IAndroidLifecycleBuilder nativeEvents)
    {
        nativeEvents.OnCreate((Activity activity, Bundle? bundle) =>
        {
            // Cold start: the intent that created the activity, for example an opened app link, is
            // handled once here.
            HandleDeepLinkIntent(activity.Intent, DeepLinkExecutionType.ColdStart);
        });

        nativeEvents.OnNewIntent((Activity activity, Intent? intent) =>
        {
            // With single-task launch, a link opened while the activity already exists arrives
            // through OnNewIntent instead of recreating the activity.
            HandleDeepLinkIntent(intent, DeepLinkExecutionType.WarmStart);
        });
    }

    private static void ConfigureEarlyPerformance(IAndroidLifecycleBuilder nativeEvents)
    {
        StartupMeasurement.Initialize(nativeEvents);
    }


    private static void ConfigureFirebase(IAndroidLifecycleBuilder nativeEvents)
    {
        nativeEvents.OnCreate((Activity activity, Bundle? bundle) => FirebaseApp.InitializeApp(activity));
    }

    private static void ConfigureLifecycleEvents(IAndroidLifecycleBuilder nativeEvents)
    {
        // Lazy defers the lookup to the first event and caches that first result, including a null
        // one, for every later event.
        var lazyEventSender = new Lazy<IAppLifetimeEventsSender?>(() => RegisteredServices?.GetService<IAppLifetimeEventsSender>());

        // These handlers fire for every activity, not only MainActivity.
        nativeEvents.OnResume((Activity activity) =>
        {
            lazyEventSender.Value?.RaiseSentToForeground();
        });

        nativeEvents.OnPause((Activity activity) =>
        {
            lazyEventSender.Value?.RaiseSentToBackground();
        });

        nativeEvents.OnDestroy((Activity activity) =>
        {
            lazyEventSender.Value?.RaiseTerminated();
        });

        nativeEvents.OnPostCreate((activity, _) =>
        {
            // Only MainActivity gets the focus delegate. It is wired after creation and forwards
            // focus changes to the same sender.
            if (activity is MainActivity mainActivity)
            {
                mainActivity.RegisterFocusChangeDelegate(hasFocus =>
                {
                    lazyEventSender.Value?.RaiseFocusChanged(hasFocus);
                });
            }
        });
    }

    private static void ConfigureBackPressedCallback(IAndroidLifecycleBuilder nativeEvents)
    {
        nativeEvents.OnCreate((Activity activity, Bundle? bundle) =>
        {
            // Passing the activity as lifecycle owner ties the callback to it, so AndroidX removes
            // the callback when the activity is destroyed.
            if (activity is MainActivity mainActivity)
            {
                // Add callback to the back button press
                mainActivity.OnBackPressedDispatcher.AddCallback(mainActivity, new OnBackPressedHandler());
            }
        });
    }

    private static void ConfigurePopupClosure(IAndroidLifecycleBuilder nativeEvents)
    {
        // The event does not await this async lambda, so exceptions must be caught inside it. Each
        // time MainActivity is created, every open popup is closed without animation.
        nativeEvents.OnCreate(async (Activity activity, Bundle? bundle) =>
        {
            if (activity is not MainActivity)
            {
                return;
            }

            try
            {
                await MopupService.Instance.PopAllAsync(false);
            }
            catch (Exception ex)
            {
                AppExtension.ResolveService<IAppLogger<MainActivity>>(Microsoft.Maui.Controls.Application.Current!)
                    .Warning(ex, "Attempted to close ghost popups");
            }
        });
    }

    private static void ConfigureMsal(IAndroidLifecycleBuilder nativeEvents)
    {
        nativeEvents.OnActivityResult((Activity activity, int requestCode, Result resultCode, Intent? data) =>
        {
            // Every activity result is passed to MSAL so an interactive sign-in can complete.
            // Results from other requests are passed as well.
            AuthenticationContinuationHelper.SetAuthenticationContinuationEventArgs(requestCode, resultCode, data);
        });
    }

    private static void HandleDeepLinkIntent(Intent? intent, DeepLinkExecutionType deepLinkExecutionType)
    {
        // A null intent is ignored. If no services or no extractor are available, the link is
        // dropped as well.
        if (intent == null)
        {
            return;
        }

        RegisteredServices?.GetService<IDeepLinkExtractor<Intent>>()?.ExtractAndRun(intent, deepLinkExecutionType);
    }

    private static void StartForegroundService(IAndroidLifecycleBuilder nativeEvents)
    {
        // Runs after the creation of every activity, not only MainActivity. The code assumes
        // Application.Current is already set by then.
        nativeEvents.OnPostCreate((Activity activity, Bundle? bundle) =>
        {
            var launcher = AppExtension.ResolveService<IAndroidForegroundServiceLauncher>(Microsoft.Maui.Controls.Application.Current!);
            launcher.SafeStart();
        });
    }
}
