/*
 * Registers the hearing fitness module's services into a DryIoc container through one entry point,
 * Configure, which has to run before anything from this module is resolved. Configure registers
 * flows, counters, sessions, metrics, daily goal, notifications, deep links and consents, either
 * directly or through private helpers grouped by area. Several implementations are registered once
 * as singletons and then exposed under more service types with RegisterMapping or RegisterMany, so
 * each of those types resolves to the same shared instance. Interfaces registered several times,
 * such as IDeepLinkAction, IHearingFitnessNotificationPresenter and IToggleConsent, collect their
 * implementations for consumers that resolve them as a collection.
 */
using Syrora.OneApp.Module.HearingFitness.Core.Counters;
using DryIoc;
using Syrora.OneApp.Lib.User.Contracts.Consent.Toggle;
using Syrora.OneApp.Module.Contracts.HearingFitness;
using Syrora.OneApp.Module.HearingFitness.Core.Features;
using Syrora.OneApp.Module.HearingFitness.Core.Navigation;
using Syrora.OneApp.Module.HearingFitness.Core.Sessions;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Background;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Module.HearingFitness.Core.Notifications;
using Syrora.OneApp.Module.HearingFitness.Core.Notifications.Consents;
using Syrora.OneApp.Module.HearingFitness.Core.Notifications.Presenters;
using Syrora.OneApp.Module.HearingFitness.Core.Notifications.Services;
using Syrora.OneApp.Module.HearingFitness.Core.Metrics;
using Syrora.OneApp.Module.HearingFitness.Core.Metrics.Calculators;
using Syrora.OneApp.Module.HearingFitness.Core.DailyGoal;
using Syrora.OneApp.Module.HearingFitness.Core.DeepLinks;
using Syrora.OneApp.Module.HearingFitness.Core.Navigation.Flows;
using Syrora.OneApp.Module.HearingFitness.Core.Services;
using Syrora.OneApp.Module.HearingFitness.Core.WearingTime.Notice;
using Syrora.OneApp.Lib.Storage.Contracts.Migration;

namespace Syrora.OneApp.Module.HearingFitness.Core
{
    public static class HearingFitnessCoreComposition
    {
        public static void Configure(IRegistrator registrator)
        {
            // Registrations without a reuse argument take the container's default reuse, so unlike
            // the singletons below they are not guaranteed to hand out one shared instance.
            registrator.Register<IHearingFitnessFacade, HearingFitnessFacade>();
            
            // WearingTimeFlow is the only flow here without Reuse.Singleton; the other three keep
            // one instance for the container's lifetime.
            registrator.Register<IHearingFitnessFlow, HearingFitnessFlow>(Reuse.Singleton);
            registrator.Register<IWearingTimeFlow, WearingTimeFlow>();
            registrator.Register<IDailyGoalFlow, DailyGoalFlow>(Reuse.Singleton);
            registrator.Register<IOnboardingFlow, OnboardingFlow>(Reuse.Singleton);

            registrator.Register<ICounterResetProvider, CounterResetProvider>(Reuse.Singleton);
            // CountersStorageMonitor is registered here only under IAppReadyService, so it is
            // reached through that service type rather than its own.
            registrator.Register<IAppReadyService, CountersStorageMonitor>();
            RegisterFeaturesTracker(registrator);
            RegisterCountersTracker(registrator);
            RegisterSessionProcessors(registrator);
            registrator.Register<ICountersSynchronizationDateProvider, CountersSynchronizationDateProvider>(Reuse.Singleton);
            RegisterMetricsWearTime(registrator);
            RegisterDailyGoal(registrator);
            RegisterWearingTimeNotices(registrator);
            registrator.Register<IHearingFitnessUserActivityTracker, HearingFitnessUserActivityTracker>(Reuse.Singleton);
            RegisterNotifications(registrator);
            
            // DeepLink Actions
            registrator.Register<IDeepLinkAction, InvitationToHearingFitnessDeepLinkAction>();
            // Each IDeepLinkAction registration adds another implementation of the same service
            // type instead of replacing the previous one, so a consumer resolving the collection
            // receives all seven registered here.
            registrator.Register<IDeepLinkAction, DailyGoalAchievedDeepLinkAction>();
            registrator.Register<IDeepLinkAction, WeekReportDeepLinkAction>();
            registrator.Register<IDeepLinkAction, MonthReportDeepLinkAction>();
            registrator.Register<IDeepLinkAction, ConnectToAppReminderDeepLinkAction>();
            registrator.Register<IDeepLinkAction, DailyGoalNotAchievedDeepLinkAction>();
            registrator.Register<IDeepLinkAction, ProgressFeedbackDeepLinkAction>();
            
            // Hearing Fitness
            RegisterCounters(registrator);
            
            // Consents
            registrator.Register<IToggleConsent, HfConnectionReminderToggleConsent>();
            // The three toggle consents are added as further IToggleConsent implementations, in
            // the same multi-registration way as the deep link actions.
            registrator.Register<IToggleConsent, HfGoalAchievedToggleConsent>();
            registrator.Register<IToggleConsent, HfProgressSummaryToggleConsent>();
            
            registrator.Register<IMauiPreferenceMigrationWorker, HearingFitnessUserActivityMigrationWorker>();
        }

        private static void RegisterWearingTimeNotices(IRegistrator registrator) 
            => registrator.Register<IWearTimeNoticesController, WearTimeNoticesController>();

        /// <summary>
        /// HearingFitnessFeaturesTracker is registered once as a singleton under its concrete type,
        /// then IAppStartService and IHearingFitnessFeaturesTracker are mapped onto that
        /// registration so both resolve to the same instance; the mappings rely on the concrete
        /// registration made first.
        /// </summary>
        private static void RegisterFeaturesTracker(IRegistrator registrator)
        {
            registrator.Register<HearingFitnessFeaturesTracker>(Reuse.Singleton);
            registrator.RegisterMapping<IAppStartService, HearingFitnessFeaturesTracker>();
            registrator.RegisterMapping<IHearingFitnessFeaturesTracker, HearingFitnessFeaturesTracker>();
        }

        private static void RegisterCountersTracker(IRegistrator registrator)
        {
            registrator.Register<ICountersStoredTracker, CountersStoredTracker>(Reuse.Singleton);

        }

        /// <summary>
        /// SessionsProcessor is the plain implementation and SessionsProcessorCache is registered
        /// as its decorator, so resolving ISessionsProcessor yields the cache wrapping a
        /// SessionsProcessor; as the decorator is a singleton, the processor it wraps is created
        /// once and kept with it.
        /// </summary>
        private static void RegisterSessionProcessors(IRegistrator registrator)
        {
            registrator.Register<ISessionsProcessor, SessionsProcessor>();
            registrator.Register<ISessionsProcessor, SessionsProcessorCache>(Reuse.Singleton, setup: Setup.Decorator);
        }
        
        private static void RegisterMetricsWearTime(IRegistrator registrator)
        {
            registrator.Register<IWearTimeCalculator, WearTimeCalculator>();
            registrator.Register<IWearTimeQuery, WearTimeQuery>();
        }
        
        private static void RegisterDailyGoal(IRegistrator registrator)
        {
            // RegisterMany exposes one WearTimeDailyGoalManager instance under the service types
            // DryIoc selects from the types it implements, so all of them share its state.
            registrator.RegisterMany<WearTimeDailyGoalManager>(Reuse.Singleton);
            registrator.Register<IDailyGoalAchievedPresentation, DailyGoalAchievedPresentation>(Reuse.Singleton);
        }
        
        /// <summary>
        /// The hub is one singleton under several service types, the eight presenters form a
        /// collection of IHearingFitnessNotificationPresenter, and one background task is added.
        /// </summary>
        private static void RegisterNotifications(IRegistrator registrator)
        {
            // Services
            registrator.RegisterMany<HearingFitnessNotificationsHub>(Reuse.Singleton);
            
            // Presenters
            registrator.Register<IHearingFitnessNotificationPresenter, InvitationToHearingFitnessPresenter>();
            registrator.Register<IHearingFitnessNotificationPresenter, ProgressFeedbackNotificationPresenter>();
            registrator.Register<IHearingFitnessNotificationPresenter, ConnectToAppReminderNotificationPresenter>();
            registrator.Register<IHearingFitnessNotificationPresenter, DailyGoalAchievedNotificationPresenter>();
            registrator.Register<IHearingFitnessNotificationPresenter, MonthReportNotificationPresenter>();
            registrator.Register<IHearingFitnessNotificationPresenter, WeekReportNotificationPresenter>();
            registrator.Register<IHearingFitnessNotificationPresenter, DailyGoalNotAchieved3DaysNotificationPresenter>();
            registrator.Register<IHearingFitnessNotificationPresenter, DailyGoalNotAchieved6DaysNotificationPresenter>();
            
            // Background
            registrator.Register<IBackgroundTask, HearingFitnessNotificationHubBackgroundTask>();
        }

        /// <summary>
        /// Same pattern as the features tracker: one HearingAidCountersTracker singleton reachable
        /// as IHearingFitnessService and as IHearingAidCountersTracker.
        /// </summary>
        private static void RegisterCounters(IRegistrator registrator)
        {
            registrator.Register<HearingAidCountersTracker>(Reuse.Singleton);
            registrator.RegisterMapping<IHearingFitnessService, HearingAidCountersTracker>();
            registrator.RegisterMapping<IHearingAidCountersTracker, HearingAidCountersTracker>();
        }
    }
}
