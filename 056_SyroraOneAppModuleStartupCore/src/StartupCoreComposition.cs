/*
 * Registers the startup module's services in a DryIoc container: the startup and menu facades,
 * consent, badge, killswitch and crash-monitoring services, the app minimizer, and the app-rating
 * components. Several implementations go in under the same IAppStartService or IAppRatingCondition
 * service type, so a consumer that resolves a collection of that type receives all of them.
 * Registrations without a Reuse argument take DryIoc's default transient reuse. Configure must run
 * before the container resolves any of these services.
 */
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Module.Startup.Core.AppMinimization;
using Syrora.OneApp.Module.Startup.Core.AppRating;
using Syrora.OneApp.Module.Startup.Core.AppRating.AppUsage;
using Syrora.OneApp.Module.Startup.Core.AppRating.HearingAids;
using Syrora.OneApp.Module.Startup.Core.AppRating.MobileDevice;
using Syrora.OneApp.Module.Startup.Core.CrashMonitoring;
using Syrora.OneApp.Module.Startup.Core.Consents;
using Syrora.OneApp.Module.Startup.Core.Disruptions;
using Syrora.OneApp.Module.Startup.Core.Killswitch;
using Syrora.OneApp.Module.Startup.Core.MenuMore;
using Syrora.OneApp.Module.Startup.Core.Notifications;
using Syrora.OneApp.Module.Startup.Core.Performance;
using DryIoc;
using Plugin.StoreReview;
using Registrator = DryIoc.Registrator;

namespace Syrora.OneApp.Module.Startup.Core;
public static class StartupCoreComposition
{
    public static void Configure(IRegistrator registrator)
    {
        // RegisterMany exposes one singleton StartupFacade under the types it implements, so the
        // startup, module and alert-bar interfaces all resolve to the same instance.
        registrator.RegisterMany<StartupFacade>(Reuse.Singleton);
        // Each IAppStartService registration adds another implementation instead of replacing the
        // one before it; StartupFacade receives them together as a sequence and runs them sorted
        // by their own Order.
        registrator.Register<IAppStartService, ApplicationPerformanceLogger>();
        registrator.Register<IAppStartService, DisruptionEventLogger>();
        registrator.RegisterMany<MenuMoreFacade>(Reuse.Singleton);
        registrator.Register<Lib.User.Contracts.Consent.Toggle.IToggleConsent, AnonymousDataToggleConsent>();
        registrator.Register<IAnonymousDataConsentFacade, AnonymousDataConsentFacade>();
        registrator.Register<IBadgeNotificationTracker, BadgeNotificationTracker>(Reuse.Singleton);
        registrator.Register<IAppStartService, NotificationRequestLogger>();
        registrator.Register<IKillswitchCapabilityProvider, KillswitchCapabilityProvider>();
        registrator.Register<IKillswitchRepository, KillswitchStoreableRepositoryProxy>();
        registrator.Register<IAppStartService, KillswitchExecutor>();
        registrator.Register<IAppStartService, CrashAttributesConfigurationService>();
        registrator.Register<ICrashMonitor, CrashMonitor>();
        registrator.Register<ICrashReportConditionController, CrashReportConditionController>();
        registrator.Register<ICrashReportRemoteDestinationProvider, CrashReportRemoteDestinationProvider>();
        registrator.Register<ICrashOccurrenceStorage, CrashOccurrenceStorage>();
        registrator.Register<IAppMinimizer, AppMinimizer>(Reuse.Singleton);
        RegisterAppRating(registrator);
    }

    private static void RegisterAppRating(IRegistrator registrator)
    {
        registrator.Register<IAppReadyService, AppRatingWorker>(Reuse.Singleton);
        registrator.Register<IAppUsageRepository, AppUsageRepository>(Reuse.Singleton);
        registrator.Register<IAppRatingParameterLoader, AppRatingParameterLoader>(Reuse.Singleton);
        
        // Each condition is first registered as a concrete singleton and then mapped to
        // IAppRatingCondition, so resolving the concrete type and enumerating the interface give
        // the same instance; each mapping relies on the registration just above it.
        registrator.Register<AppUsageRatingCondition>(Reuse.Singleton);
        registrator.RegisterMapping<IAppRatingCondition, AppUsageRatingCondition>();

        registrator.Register<ForegroundRatingCondition>(Reuse.Singleton);
        registrator.RegisterMapping<IAppRatingCondition, ForegroundRatingCondition>();
        
        registrator.Register<HearingAidsRatingCondition>(Reuse.Singleton);
        registrator.RegisterMapping<IAppRatingCondition, HearingAidsRatingCondition>();

        registrator.Register<MobilePhoneRatingCondition>(Reuse.Singleton);
        registrator.RegisterMapping<IAppRatingCondition, MobilePhoneRatingCondition>();

        registrator.Register<UninterruptibleProcessCondition>(Reuse.Singleton);
        registrator.RegisterMapping<IAppRatingCondition, UninterruptibleProcessCondition>();

        registrator.Register<IsRatingEnabledCondition>(Reuse.Singleton);
        registrator.RegisterMapping<IAppRatingCondition, IsRatingEnabledCondition>();

        registrator.Register<IAppRatingRequester, AppRatingRequester>();
        registrator.Register<IAppRatingFirstRequestPreferences, AppRatingFirstRequestPreferences>();

        // The store-review implementation is registered as an instance only when the platform
        // supports it; otherwise nothing is added here.
        if (CrossStoreReview.IsSupported)
            registrator.Use(CrossStoreReview.Current ?? throw new InvalidOperationException("CrossStoreReview.Current is null"));
    }
}
