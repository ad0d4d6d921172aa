using Syrora.OneApp.Lib.UI.Navigation.Extensions;
using Syrora.OneApp.Module.AboutTheApp.Core;
using DryIoc;
using Syrora.OneApp.Module.AboutTheApp.Core.AppInfo;
using Syrora.OneApp.Module.AboutTheApp.Core.HelpAndSupport;
using Syrora.OneApp.Module.AboutTheApp.Core.Notifications;
using Syrora.OneApp.Module.AboutTheApp.Core.OpenSource;
using Syrora.OneApp.Module.AboutTheApp.UI.HelpAndSupport;
using Syrora.OneApp.Module.AboutTheApp.UI.AppInfo;
using Syrora.OneApp.Module.AboutTheApp.UI.Notifications;
using Syrora.OneApp.Module.AboutTheApp.UI.OpenSource;

namespace Syrora.OneApp.Module.AboutTheApp.UI;

/// <summary>
/// Represents the composition of the UI components specific to the "About the App" module.
/// Ensures all required services, page definitions, and navigation registrations are properly configured.
/// </summary>
public static class AboutTheAppComposition
{
    /// <summary>
    /// Configures the dependency injection container with the necessary services and page registrations
    /// for the "About the App" module's UI.
    /// </summary>
    /// <param name="registrator">The dependency injection container registrator object.</param>
    public static void Configure(IRegistrator registrator)
    {
        // Core services are registered before the pages, so the view models resolved for these
        // pages can depend on them. Keeping this call first avoids a container that holds pages
        // whose dependencies are missing.
        AboutTheAppCoreComposition.Configure(registrator);

        // Register pages
        registrator.RegisterPage<HelpAndSupportView, HelpAndSupportViewModel>();
        // Each page is paired with its view model here. A page left out of this list cannot be
        // resolved by the navigation registration for this module.
        registrator.RegisterPage<AppInfoView, AppInfoViewModel>();
        registrator.RegisterPage<OpenSourceSoftwareView, OpenSourceSoftwareViewModel>();
        registrator.RegisterPage<NotificationManagementView, NotificationManagementViewModel>();
    }
}
