// using CommunityToolkit.Maui.Views; (no such namespace; nothing used from it)
using Syrora.OneApp.Lib.UI.Navigation.Extensions;
using Syrora.OneApp.Lib.UI.Notifications;
using Syrora.OneApp.Module.HearingAids.Core;
using Syrora.OneApp.Module.HearingAids.Core.Battery.Notifications;
using Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids;
using Syrora.OneApp.Module.HearingAids.Core.HearingAids;
using Syrora.OneApp.Module.HearingAids.Core.HearingAids.Overview;
using Syrora.OneApp.Module.HearingAids.UI.Battery;
using Syrora.OneApp.Module.HearingAids.UI.FindMyHearingAids;
using Syrora.OneApp.Module.HearingAids.UI.HearingAids;
using DryIoc;
using Microsoft.Maui.Hosting;

namespace Syrora.OneApp.Module.HearingAids.UI;

/// <summary>
/// Wires the hearing aids UI module into the app, with one entry point for container registrations
/// and one for platform handlers.
/// </summary>
public static class HearingAidsComposition
{
    /// <summary>
    /// Registers the module's services, screens and notification banner in the DryIoc registrator
    /// passed in by the caller, so the host needs only this single call for the module.
    /// </summary>
    public static void Configure(IRegistrator registrator)
    {
        // Hands the core module's service registrations to the same registrator, so the view
        // models below and the core services share one container.
        HearingAidsCoreComposition.Configure(registrator);

        // Overview View
        registrator.RegisterTab<HearingAidsOverviewView, HearingAidsOverviewViewModel>("HearingAids");
        // Each registration pairs a view with its view model; unlike the overview, registered
        // above as the "HearingAids" tab, these are plain pages.
        registrator.RegisterPage<HearingAidsDetailsView, HearingAidsDetailsViewModel>();
        registrator.RegisterPage<HearingAidsTapControlView, HearingAidsTapControlViewModel>();
        registrator.RegisterPage<UnpairedHearingAidsView, UnpairedHearingAidsViewModel>();
        registrator.RegisterPage<FindMyHearingAidView, FindMyHearingAidsViewModel>();
        registrator.RegisterPage<FindMyHearingAidsLearnMoreView, FindMyHearingAidsLearnMoreViewModel>();
        registrator.RegisterPage<PairNewHearingAidsPage, PairNewHearingAidsViewModel>();
        registrator.RegisterPage<HearingAidsSettingsView, HearingAidsSettingsViewModel>();
        registrator.RegisterPage<BatteryNotificationSettingsView, BatteryNotificationSettingsViewModel>();
        registrator.RegisterPage<FindMyHearingAidsUnpairedHiPage, FindMyHearingAidsUnpairedHiViewModel>();

        // Notification Banner Views
        registrator.RegisterNotification<BatteryNotification, BatteryNotificationModel>();
    }

    /// <summary>
    /// MAUI handlers go into the handler collection rather than the DI container, so they are
    /// configured separately from Configure.
    /// </summary>
    public static void ConfigureHandlers(IMauiHandlersCollection handlersCollection)
    {
        // The only handler setup here comes from Find My Hearing Aids.
        FindMyHearingAidsComposition.ConfigureHandlers(handlersCollection);
    }
}
