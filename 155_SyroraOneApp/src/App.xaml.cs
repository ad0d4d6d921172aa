/*
 * Bootstraps the app: the constructor stores lazily resolved services, then, in order, loads
 * configuration, configures the logger, queues a startup log entry and initializes the hardware
 * layer and the session manager. OnStart then hands control to StartApp. Window creation builds
 * the window once. It wraps a splash page in a navigation page, wires navigation and popups to it,
 * and caches the window so later activation requests reuse it.
 */
using System.Reactive;
using System.Reactive.Concurrency;
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.UI.Core.AppThemes;
using Syrora.OneApp.Lib.UI.Navigation;
using Syrora.OneApp.Lib.UI.VisualLayer.DarkModeSupport;
using Syrora.OneApp.Module.Contracts.Startup;
using Syrora.OneApp.Module.Startup.UI.Views;
using Microsoft.Maui.Devices;
using Mobile.BuildTools.Configuration;
using Mopups.Services;
using NavigationPage = Microsoft.Maui.Controls.NavigationPage;

namespace Syrora.OneApp;

public sealed partial class App
{
    /// <summary>
    /// Each dependency is wrapped in Lazy so it is resolved only on first Value access, which lets
    /// the constructor decide the order in which services come alive.
    /// </summary>
    private readonly Lazy<IAppLoggerConfigurator> _loggerConfigurator;
    private readonly Lazy<IAppConfiguration> _appConfiguration;
    private readonly Lazy<IAppLogger<App>> _logger;
    private readonly Lazy<INavigationProvider> _navigationProvider;
    private readonly Lazy<IHalInitializer> _halInitializer;
    private readonly Lazy<IStartupFacade> _startupFacade;
    private readonly Lazy<ISessionManager> _sessionManager;
    private readonly Lazy<IPerformanceMeasurementService> _performanceMeasurementService;
    private readonly Lazy<IThemeSelectionController> _themeSelector;

    //singleton
    private Window? _applicationWindow;

    public App(Lazy<IAppLoggerConfigurator> loggerConfigurator,
        Lazy<IAppConfiguration> appConfiguration,
        Lazy<IAppLogger<App>> logger,
        Lazy<INavigationProvider> navigationProvider,
        Lazy<IHalInitializer> halInitializer,
        Lazy<IStartupFacade> startupFacade,
        Lazy<IPerformanceMeasurementService> performanceMeasurementService,
        Lazy<ISessionManager> sessionManager,
        Lazy<IThemeSelectionController> themeSelector)
    {
        _loggerConfigurator = loggerConfigurator;
        _appConfiguration = appConfiguration;
        _logger = logger;
        _navigationProvider = navigationProvider;
        _halInitializer = halInitializer;
        _startupFacade = startupFacade;
        _sessionManager = sessionManager;
        _performanceMeasurementService = performanceMeasurementService;
        _themeSelector = themeSelector;

        InitializeComponent();

        // Configuration is initialized first, then logging, so the startup log entry can read
        // configuration values and is written through an already configured logger.
        SetupAppConfiguration();
        SetupLogger();
        LogAppStartup();

        SetupHal();
    }

    protected override void OnStart()
    {
        base.OnStart();
        StartApp();
    }

    private static void SetupAppConfiguration() => ConfigurationManager.Init(isDevelopment: true);

    private void SetupLogger()
    {
        try
        {
            _loggerConfigurator.Value.EnsureLoggerConfigured();
        }
        catch (Exception)
        {
        }
    }

    private void LogAppStartup()
    {
        // The entry is written on a thread-pool thread, so the constructor does not wait while the
        // logger is resolved and configuration and device info are read.
        TaskPoolScheduler.Default.Schedule(() =>
        {
            _logger.Value.Information("\n\nApplication started.\nVersion: {appVersion}.\nHIID Release type: {releaseType}\nPhone model: {model}\nOsVersion: {osVersion}\n\n",
                new object[]
                {
                    _appConfiguration.Value.ApplicationVersion.ToVersion(),
                    _appConfiguration.Value.ApplicationHiidReleaseType,
                    DeviceInfo.Current.Model,
                    DeviceInfo.Current.Version
                });
        });
    }

    private void SetupHal()
    {
        // The hardware layer is initialized before the session manager.
        _halInitializer.Value.Initialize();
        _sessionManager.Value.Initialize();
    }

    protected override Window CreateWindow(IActivationState? activationState)
    {
        //return a single instance of Window
        if(_applicationWindow != null)
        {
            return _applicationWindow;
        }

        // The theme selector is initialized before the window and its pages are built.
        _themeSelector.Value.Initialize();

        _applicationWindow = CreateWindow();

        return _applicationWindow;
    }

    private Window CreateWindow()
    {
        var mainPage = new SplashScreenPage(_performanceMeasurementService.Value);
        var navigationPage = new NavigationPage(mainPage);
        DarkThemeSupport.SetAppThemeBackgroundColor(navigationPage, "Theme_05_Light_Color", "Theme_05_Dark_Color");

        // The navigation provider gets the root navigation stack and the popup service, so
        // navigation requested elsewhere acts on this window's page.
        _navigationProvider.Value.Initialize(navigationPage.Navigation, MopupService.Instance);

        var window = new ApplicationWindow
        {
            Page = navigationPage
        };

        return window;
    }
}
