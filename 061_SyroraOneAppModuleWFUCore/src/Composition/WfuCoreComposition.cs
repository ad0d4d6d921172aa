/*
 * Registers the WFU core module's services with a DryIoc registrator. Configure is the single
 * entry point: it calls the grouped helpers for navigation, availability, consent, telemetry and
 * networking, then registers the update pipeline types. Some services are singletons and the rest
 * take the container's default reuse. Several concrete singletons are registered once and then
 * exposed under extra interfaces with RegisterMapping, so each of those interfaces resolves to the
 * same instance.
 */
using DryIoc;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink;
using Syrora.OneApp.Lib.User.Contracts.Consent.Toggle;
using Syrora.OneApp.Module.WFU.Core.Consent;
using Syrora.OneApp.Module.WFU.Core.Networking;
using Syrora.OneApp.Module.WFU.Core.Networking.Request;
using Syrora.OneApp.Module.WFU.Core.Navigation;
using Syrora.OneApp.Module.WFU.Core.Preconditions;
using Syrora.OneApp.Module.WFU.Core.Progress;
using Syrora.OneApp.Module.WFU.Core.Telemetry;
using Syrora.OneApp.Module.WFU.Core.UpdateAvailability;
using Syrora.OneApp.Module.WFU.Core.UpdateAvailability.Notifications;
using Syrora.OneApp.Module.WFU.Core.UpdateDataCache;
using Syrora.OneApp.Module.WFU.Core.UpdatePackageBuilder;
using Syrora.OneApp.Module.WFU.Core.UpdatePackageBuilder.Extracting;
using Syrora.OneApp.Module.WFU.Core.UpdatePreparation;
using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdateStates;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.Storage.Contracts.Migration;
using Syrora.OneApp.Lib.UI.Core.Utils.Progress;
using Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar.Interactions;
using Syrora.OneApp.Module.Contracts.Startup.Tabs.BadgeNotification;
using Syrora.OneApp.Module.Contracts.Wfu;
using Syrora.OneApp.Module.WFU.Core.Telemetry.Model;

namespace Syrora.OneApp.Module.WFU.Core.Composition
{
    public static class WfuCoreComposition
    {
        public static void Configure(IRegistrator registrator)
        {
            RegisterNavigation(registrator);
            RegisterAvailability(registrator);
            RegisterConsent(registrator);
            RegisterTelemetry(registrator);
            RegisterNetworking(registrator);

            registrator.Register<IUpdatePreparationWorker, UpdatePreparationWorker>();
            // As a singleton, every consumer of IUpdateDataRepository shares one repository for
            // the container's lifetime.
            registrator.Register<IUpdateDataRepository, UpdateDataRepository>(Reuse.Singleton);
            registrator.Register<IPreconditionController, PreconditionController>();
            registrator.Register<IFirmwareUpdatePackageBuilder, FirmwareUpdatePackageBuilder>();
            registrator.Register<IUpdatePackageExtractor, UpdatePackageExtractor>();
            // Bound only to the closed generic IProgressTracker<HiUpdateStep>, so a tracker for
            // any other step type does not resolve from this registration.
            registrator.Register<IProgressTracker<HiUpdateStep>, UpdateProgressTracker>();
            registrator.Register<IUpdateSessionCleaner, UpdateSessionCleaner>();
        }

        private static void RegisterNetworking(IRegistrator registrator)
        {
            registrator.Register<INetworkRequestBuilder, NetworkRequestBuilder>();
            // The network service is shared: every consumer gets the same FirmwareUpdateService
            // instance.
            registrator.Register<IFirmwareUpdateService, FirmwareUpdateService>(Reuse.Singleton);
        }

        private static void RegisterNavigation(IRegistrator registrator)
        {
            // RegisterMapping looks up the existing registration of WfuFacade, so this Register
            // must come first. The mappings below then hand out that same singleton as IWfuFacade
            // and IAlertBarInteractionSource.
            registrator.Register<WfuFacade>(Reuse.Singleton);
            registrator.RegisterMapping<IWfuFacade, WfuFacade>();
            registrator.RegisterMapping<IAlertBarInteractionSource, WfuFacade>();

            registrator.Register<WfuFlow>(Reuse.Singleton);
            registrator.RegisterMapping<IWfuFlow, WfuFlow>();
            // IUninterruptibleProcess resolves to the same WfuFlow instance that IWfuFlow returns,
            // not a second flow.
            registrator.RegisterMapping<IUninterruptibleProcess, WfuFlow>();
        }

        private static void RegisterAvailability(IRegistrator registrator)
        {
            registrator.Register<IUpdateAvailabilityTracker, UpdateAvailabilityTracker>(Reuse.Singleton);
            registrator.Register<IAvailabilityNotificationsTracker, AvailabilityNotificationsTracker>(Reuse.Singleton);

            registrator.Register<AvailabilityLocalNotificationsTrigger>(Reuse.Singleton);
            registrator.RegisterMapping<IAvailabilityLocalNotificationsTrigger, AvailabilityLocalNotificationsTrigger>();
            // IAppReadyService is registered again in RegisterTelemetry for
            // TelemetryRequestSender, so this service type has more than one implementation in the
            // container.
            registrator.RegisterMapping<IAppReadyService, AvailabilityLocalNotificationsTrigger>();

            registrator.Register<IDeepLinkAction, AvailabilityDeepLinkAction>();
            registrator.Register<IBadgeNotificationSource, AvailabilityBadgeNotificationSource>();
            registrator.Register<IUpdateAvailabilityDataHolder, UpdateAvailabilityDataHolder>(Reuse.Singleton);
        }

        private static void RegisterConsent(IRegistrator registrator)
        {
            // ConsentFlow must be a singleton: it keeps the handlers and openFromWfu flag given to
            // StartAsync for the later ShowConfirmBottomSheetAsync and CloseAsync calls made by
            // view models.
            registrator.Register<IConsentFlow, ConsentFlow>(Reuse.Singleton);
            registrator.Register<IConsentFacade, ConsentFacade>();
            registrator.Register<IToggleConsent, WfuToggleConsent>();
        }

        private static void RegisterTelemetry(IRegistrator registrator)
        {
            // Registered as a concrete singleton first so that both mappings below point at this
            // one sender.
            registrator.Register<TelemetryRequestSender>(Reuse.Singleton);
            registrator.RegisterMapping<ITelemetryRequestSender, TelemetryRequestSender>();
            registrator.RegisterMapping<IAppReadyService, TelemetryRequestSender>();

            registrator.Register<IRequestCache, RequestCache>();
            registrator.Register<ITelemetryUpdateInfoObserver, TelemetryUpdateInfoObserver>();
            registrator.Register<IGodzillaUpdateInfoObserver, GodzillaUpdateInfoObserver>();
            registrator.Register<IMigrationWorker, RequestCacheMigrationWorker>();
        }
    }
}
