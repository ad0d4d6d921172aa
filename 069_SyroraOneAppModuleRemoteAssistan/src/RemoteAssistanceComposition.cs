using DryIoc;
using Syrora.OneApp.Lib.UI.Navigation.Extensions;
using Syrora.OneApp.Module.RemoteAssistance.Core;
using Syrora.OneApp.Lib.UI.Notifications;
#if ANDROID
using Syrora.OneApp.Module.RemoteAssistance.UI.Handlers;
#endif
using Syrora.OneApp.Module.RemoteAssistance.UI.OnBoarding;
using Syrora.OneApp.Module.RemoteAssistance.UI.OnBoarding.LowBattery;
using Syrora.OneApp.Module.RemoteAssistance.UI.Visit;
using Syrora.OneApp.Module.RemoteAssistance.Core.ViewModels;
using Syrora.OneApp.Module.RemoteAssistance.Core.ViewModels.OnBoarding;
using Syrora.OneApp.Module.RemoteAssistance.Core.ViewModels.OnBoarding.LowBattery;
using Syrora.OneApp.Module.RemoteAssistance.Core.Recovery.ViewModel;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Notifications;
using Syrora.OneApp.Module.RemoteAssistance.UI.Notifications;
using Syrora.OneApp.Module.RemoteAssistance.UI.Recovery;
using Microsoft.Maui.Hosting;

namespace Syrora.OneApp.Module.RemoteAssistance.UI;

/// <summary>
/// Composition root for the remote assistance feature: registers core services, pages with their
/// view models, the ongoing-visit notification, and the video view handlers.
/// </summary>
public static class RemoteAssistanceComposition
{
    public static void Configure(IRegistrator registrator)
    {
        // Core registrations come first so the view models registered below can resolve their
        // dependencies from the same registrator.
        RemoteAssistanceCoreComposition.Configure(registrator);
        RegisterPages(registrator);
        
        registrator.RegisterNotification<OngoingVisitNotification, OngoingVisitNotificationModel>();
    }

    /// <summary>
    /// Called separately from Configure because MAUI handlers go into the app's handler collection,
    /// not the DryIoc container; without it the Vonage views have no native renderer.
    /// </summary>
    public static void ConfigurePlatformHandlers(IMauiHandlersCollection handlersCollection)
    {
#if ANDROID
        handlersCollection.AddHandler<VonagePublisherView, VonagePublisherViewHandler>();
        handlersCollection.AddHandler<VonageSubscriberView, VonageSubscriberViewHandler>();
#endif
    }

    private static void RegisterPages(IRegistrator registrator)
    {
        registrator.RegisterPage<WelcomeScreenPage, WelcomeScreenViewModel>();

        // Qualified with the OnBoarding namespace, presumably because another ConsentPage type is
        // in scope through the imported namespaces.
        registrator.RegisterPage<OnBoarding.ConsentPage, ConsentViewModel>();
        registrator.RegisterPage<LowBatteryPage, LowBatteryViewModel>();
        
        registrator.RegisterPage<ConnectHearingAidsPage, ConnectHearingAidsViewModel>();
        
        registrator.RegisterPage<VisitPage, VisitViewModel>();
        
        registrator.RegisterPage<EndVisitPage, EndVisitViewModel>();
        
        registrator.RegisterPage<VisitChatPage, VisitChatViewModel>();

        // Bottom sheets go through RegisterPage as well, each paired with its own view model.
        registrator.RegisterPage<UpdateAppBottomSheet, UpdateAppViewModel>();
        registrator.RegisterPage<EuOfflineBottomSheet, EuOfflineViewModel>();
        registrator.RegisterPage<HcpOfflineBottomSheet, HcpOfflineViewModel>();
        registrator.RegisterPage<InSituBottomSheet, InSituViewModel>();
        
        registrator.RegisterPage<LearnMorePage, LearnMoreViewModel>();
        
        registrator.RegisterPage<FittingRecoveryPage, FittingRecoveryViewModel>();
    }
}
