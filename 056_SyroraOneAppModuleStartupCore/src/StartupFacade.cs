/*
 * Drives app startup: it migrates legacy storage, launches the start-time services in the
 * background, then either shows the consent screen or goes straight into the pairing flow, and
 * finally asks for notification permission. The pairing flow gets ShowAppAsync as its completion
 * handler, which runs the ready-time services and replaces the initialization pages with the home
 * shell. Restart defers a second pass through the pairing flow until the app next returns to the
 * foreground, keeping at most one pending restart in _scheduledRestart. Most dependencies are
 * Lazy, so each is resolved only when a step first needs it.
 */
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.Storage.Contracts;
using Syrora.OneApp.Lib.Storage.Contracts.Migration;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.Services;
using Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar.Interactions;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using Syrora.OneApp.Module.Contracts;
using Syrora.OneApp.Module.Contracts.PairingFlow;
using Syrora.OneApp.Module.Contracts.Startup;
using Syrora.OneApp.Module.Startup.Core.Consents;
using Syrora.OneApp.Module.Startup.Core.CrashMonitoring;
using Syrora.OneApp.Module.Startup.Core.ViewModels;
using ReactiveUI;
using System.Reactive.Linq;

namespace Syrora.OneApp.Module.Startup.Core;

internal sealed class StartupFacade : IStartupFacade, IModuleFacade, IAlertBarInteractionSource
{
    /// <summary>
    /// Tag on the consent pages pushed by OpenBeforeWeStart; ShowAppAsync removes pages carrying it
    /// after the home page is shown.
    /// </summary>
    private static readonly NavigationTag InitializationTag = new("INITIALIZATION");
    private static readonly NavigationTag HomePageTag = new("SHELL");
    private readonly ILegacyStorageMigrationService _legacyStorageMigrationService;
    private readonly Lazy<ICrashMonitor> _crashMonitor;
    private readonly Lazy<IEnumerable<IAppStartService>> _appStartServices;
    private readonly Lazy<IEnumerable<IAppReadyService>> _appReadyServices;
    private readonly Lazy<IPairingFlowFacade> _pairingFlowFacade;
    private readonly Lazy<INavigationService> _navigationService;
    private readonly Lazy<INavigationServiceCleaner> _navigationServiceCleaner;
    private readonly IVersionTrackingWrapper _versionTracking;
    private readonly Lazy<Lib.MobileDevice.Contracts.Deeplink.IDeepLinkActionLauncher> _deepLinkActionLauncher;
    private readonly Lazy<Lib.Diagnostics.Contracts.IAppLogger<StartupFacade>> _logger;
    private readonly Lazy<Lib.MobileDevice.Contracts.Notifications.INotificationPermission> _notificationPermission;
    private readonly Lazy<IAppLifetimeEventsSource> _appLifetimeEventsSource;
    private readonly Lazy<IAnonymousDataConsentFacade> _anonymousDataConsentFacade;
    private readonly Lazy<Lib.Configuration.Contracts.ILocalFeatureToggles> _featureToggles;
    /// <summary>
    /// Subscription for a pending restart; null when none is scheduled, which lets Restart schedule
    /// a new one.
    /// </summary>
    private IDisposable? _scheduledRestart;

    public IReadOnlyDictionary<AppMessageId, Func<Task>> Interactions { get; }

    public StartupFacade(
        IVersionTrackingWrapper versionTracking,
        ILegacyStorageMigrationService legacyStorageMigrationService,
        Lazy<ICrashMonitor> crashMonitor,
        Lazy<INavigationService> navigationService,
        Lazy<INavigationServiceCleaner> navigationServiceCleaner,
        Lazy<IPairingFlowFacade> pairingFlowFacade,
        Lazy<Lib.MobileDevice.Contracts.Deeplink.IDeepLinkActionLauncher> deepLinkActionLauncher,
        Lazy<Lib.MobileDevice.Contracts.Notifications.INotificationPermission> notificationPermission,
        Lazy<IEnumerable<IAppStartService>> appStartServices,
        Lazy<IEnumerable<IAppReadyService>> appReadyServices,
        Lazy<Lib.Diagnostics.Contracts.IAppLogger<StartupFacade>> logger,
        Lazy<IAppLifetimeEventsSource> appLifetimeEventsSource,
        Lazy<IAnonymousDataConsentFacade> anonymousDataConsentFacade,
        Lazy<Lib.Configuration.Contracts.ILocalFeatureToggles> featureToggles)
    {
        _legacyStorageMigrationService = legacyStorageMigrationService;
        _crashMonitor = crashMonitor;
        _appStartServices = appStartServices;
        _appReadyServices = appReadyServices;
        _navigationService = navigationService;
        _navigationServiceCleaner = navigationServiceCleaner;
        _pairingFlowFacade = pairingFlowFacade;
        _versionTracking = versionTracking;
        _deepLinkActionLauncher = deepLinkActionLauncher;
        _logger = logger;
        _appLifetimeEventsSource = appLifetimeEventsSource;
        _anonymousDataConsentFacade = anonymousDataConsentFacade;
        _featureToggles = featureToggles;

        _notificationPermission = notificationPermission;

        // Alert-bar interaction: this message id starts pairing forced through the support flow
        // with no completion handler, so ShowAppAsync is not run from here.
        Interactions = new Dictionary<AppMessageId, Func<Task>>
        {
            [AppMessageId.AP4NoAnswerOrNoAvailability] = () => _pairingFlowFacade.Value.Start(new PairingFlowCallbacks(PairingFlowCompletionHandler: null, IsForcePairingViaSupportFlow: true))
        };
    }

    public async Task Start()
    {
        // A failed migration skips RunAppStartServices, but the error is only logged and startup
        // continues to the consent check.
        try
        {
            await _legacyStorageMigrationService.MigrateAsync();
            RunAppStartServices();
        }
        catch (Exception ex)
        {
            _logger.Value.Error(ex, "error happened when initializing starting services");
        }

        var shouldAskForConsents = await ShouldAskForAnonymousDataConsents();

        // When consent is asked, the consent page's completion handler runs the pairing flow
        // later, and this method does not schedule the crash log upload on that path.
        if (shouldAskForConsents)
        {
            await OpenBeforeWeStart();
        }
        else
        {
            UploadCrashLogs();
            await RunPairingFlowAsync();
        }

        // Runs on both branches, after the awaited navigation or pairing-flow start has returned.
        await RequestNotificationPermissionAsync();
    }

    public void Restart()
    {
        // The ??= keeps a second call from adding another subscription while a restart is pending;
        // Take(1) makes it fire on the first foreground entry only.
        _scheduledRestart ??= _appLifetimeEventsSource.Value.WhenEnterForeground()
            .Take(1)
            .DoAsync(_ => RestartInternal())
            .Subscribe();
    }

    private async Task RestartInternal()
    {
        await _navigationServiceCleaner.Value.ClearNavigationStack();
        await RunPairingFlowAsync();
        // Clearing the field afterwards lets a later Restart schedule again.
        _scheduledRestart?.Dispose();
        _scheduledRestart = null;
    }

    private Task RunPairingFlowAsync() =>
        _pairingFlowFacade.Value.Start(new PairingFlowCallbacks(ShowAppAsync, IsForcePairingViaSupportFlow: false));

    private async Task ShowAppAsync()
    {
        RunAppReadyServices();
        // Home is pushed before the initialization pages are removed, and deferred deep links
        // launch only once the home shell is in place.
        await _navigationService.Value.NavigateToAsync<HomeViewModel>(HomePageTag);
        await _navigationService.Value.RemovePagesAsync(InitializationTag);
        await _deepLinkActionLauncher.Value.LaunchDeferredActionAsync();
    }

    private void RunAppStartServices()
    {
        Initialize(_appStartServices,
            s => s.Order,
            s => s.Start());
    }

    private void RunAppReadyServices()
    {
        Initialize(_appReadyServices,
            s => s.Order,
            s => s.Start());
    }

    private Task OpenBeforeWeStart()
    {
        var completionHandler = new CompletionHandler(RunPairingFlowAsync);

        // With the enforce toggle set, the beta variant of the consent page is shown; both
        // variants get the same handler, which continues into pairing.
        if (_featureToggles.Value.EnforceAnonymousDataLogging)
        {
            return _navigationService.Value.NavigateToAsync<BeforeWeStartBetaViewModel, CompletionHandler>(InitializationTag, completionHandler);
        }

        return _navigationService.Value.NavigateToAsync<BeforeWeStartViewModel, CompletionHandler>(InitializationTag, completionHandler);
    }

    private async Task RequestNotificationPermissionAsync()
    {
        if (!await _notificationPermission.Value.IsNotificationPermissionGranted())
            await _notificationPermission.Value.RequestNotificationPermission();
    }

    private void Initialize<T>(Lazy<IEnumerable<T>> services, Func<T, InitializationOrder> orderSelector, Action<T> initialization)
    {
        // The collection is resolved inside the background task, so once it exists later calls
        // skip the whole run. The task is not awaited: the caller continues at once and exceptions
        // never reach it.
        if (services.IsValueCreated == false)
            Task.Run(() =>
            {
                try
                {
                    // OrderBy sorts by InitializationOrder ascending and is stable, so services
                    // with equal order keep the order the collection yields them in. A throwing
                    // service is logged and the rest still start; the outer catch covers failures
                    // while resolving the collection.
                    services.Value.OrderBy(orderSelector).ForEach(service =>
                    {
                        try
                        {
                            initialization(service);
                            _logger.Value.Debug("{TypeName}: {ServiceTypeName} created", typeof(T).Name, service.GetType().Name);
                        }
                        catch (Exception ex)
                        {
                            _logger.Value.Error(ex, "{TypeName}: {ServiceTypeName} failed to create", typeof(T).Name, service.GetType().Name);
                        }
                    });
                }
                catch (Exception ex)
                {
                    _logger.Value.Error(ex, "{TypeName} could not be created", typeof(T).Name);
                }
            });
    }

    private void UploadCrashLogs()
    {
        _crashMonitor.Value.ScheduleCrashLogsUpload();
    }

    private async Task<bool> ShouldAskForAnonymousDataConsents()
    {
        // The first ever launch always asks. Later launches ask only when anonymous logging is
        // enforced and consent is not granted, with a null or false result both counting; for
        // example, second launch, toggle on, IsGrantedAsync returns null, so this returns true.
        if (_versionTracking.IsFirstEverLaunch)
        {
            return true;
        }

        if (_featureToggles.Value.EnforceAnonymousDataLogging)
        {
            return (await _anonymousDataConsentFacade.Value.IsGrantedAsync()) is null or false;
        }

        return false;
    }
}
