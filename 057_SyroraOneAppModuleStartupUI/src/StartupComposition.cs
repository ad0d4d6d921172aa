/*
 * Registers the startup module's services, pages and menu tab in a DryIoc container, and gives
 * MAUI a handler for the splash page. Configure and ConfigurePlatformHandlers are separate hooks,
 * one for the registrator and one for the MAUI handler collection.
 */
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.UI.Navigation.Extensions;
using Syrora.OneApp.Module.Startup.Core;
using Syrora.OneApp.Module.Startup.Core.MenuMore;
using Syrora.OneApp.Module.Startup.Core.ViewModels;
using Syrora.OneApp.Module.Startup.UI.Home;
using Syrora.OneApp.Module.Startup.UI.Theme;
using Syrora.OneApp.Module.Startup.UI.Views;
using DryIoc;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Controls.Hosting;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Module.Startup.UI;

public static class StartupComposition
{
    public static void Configure(IRegistrator registrator)
    {
        // Core startup services go into the same registrator before the UI pages and view models.
        StartupCoreComposition.Configure(registrator);
        registrator.RegisterPage<HomePage, HomeViewModel>();
        registrator.RegisterPage<BeforeWeStartBeta, BeforeWeStartBetaViewModel>();
        registrator.RegisterPage<BeforeWeStart, BeforeWeStartViewModel>();
        registrator.RegisterPage<AppNoLongerAvailablePage, AppNoLongerAvailableViewModel>();
        // The menu view is registered as a tab under the key "MenuMore" rather than as a page.
        registrator.RegisterTab<MenuMoreView, MenuMoreViewModel>("MenuMore");

        // ThemeEventAnalyticsLogger is registered as the implementation resolved for
        // IAppStartService.
        registrator.Register<IAppStartService, ThemeEventAnalyticsLogger>();
    }

    /// <summary>
    /// Provide a page handler implementation for custom splash screen page.
    /// </summary>
    public static void ConfigurePlatformHandlers(IMauiHandlersCollection handlersCollection)
    {
        // The splash page type maps to MAUI's stock PageHandler, so it is rendered by the standard
        // page handler.
        handlersCollection.AddHandler(typeof(SplashScreenPage), typeof(Microsoft.Maui.Handlers.PageHandler));
    }
}
