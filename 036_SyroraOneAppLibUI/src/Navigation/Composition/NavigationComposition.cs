/*
 * Registers the navigation services in the DryIoc container. The provider, service, notifier and
 * screen-change tracker are singletons. Screen-change events are also logged by an app-start
 * service.
 */
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Navigation.ScreenChange;
using DryIoc;

namespace Syrora.OneApp.Lib.UI.Navigation.Composition;

public static class NavigationComposition
{
    public static void Configure(IRegistrator registrator)
    {
        registrator.Register<INavigationProvider, NavigationProvider>(Reuse.Singleton);

        // RegisterMany exposes the single NavigationService instance under each of its service
        // types.
        registrator.RegisterMany<NavigationService>(Reuse.Singleton);
        // Each resolved INavigationService is wrapped in MainThreadNavigationDecorator.
        registrator.Register<INavigationService, MainThreadNavigationDecorator>(setup: Setup.Decorator);

        registrator.Register<INavigationAwareNotifier, NavigationAwareNotifier>(Reuse.Singleton);

        registrator.Register<IScreenChangeTracker, ScreenChangeTracker>(Reuse.Singleton);
        // IScreenChangeNotifier resolves to the same singleton tracker, not a second instance.
        registrator.RegisterMapping<IScreenChangeNotifier, IScreenChangeTracker>();
        registrator.Register<IAppStartService, ScreenChangeEventLogger>(Reuse.Singleton);
    }
}
