/*
 * Registers the hearing-aids core services in a DryIoc container. Configure makes the top-level
 * registrations and then calls one private helper per feature area. Several concrete types are
 * registered once as singletons and then exposed under more interfaces with RegisterMapping, so
 * each of those interfaces resolves to the same shared instance. Services such as IToggleConsent
 * and IAppReadyService get many implementations, which are added alongside each other rather than
 * replacing one another.
 */
using DryIoc;
using Microsoft.Maui.Devices.Sensors;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Module.HearingAids.Core.Battery;
using Syrora.OneApp.Module.HearingAids.Core.Battery.Notifications;
using Syrora.OneApp.Module.HearingAids.Core.DoubleTap;
using Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids;
using Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.Flows;
using Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.GeoCoding;
using Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.Location;
using Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.SignalStrength;
using Syrora.OneApp.Module.HearingAids.Core.HearingAids.Overview;
using Syrora.OneApp.Module.HearingAids.Core.HIVolumePersistency;
using Syrora.OneApp.Module.HearingAids.Core.KeepAlive;
using Syrora.OneApp.Module.HearingAids.Core.Navigation;
using Syrora.OneApp.Lib.Storage.Contracts.Migration;
using Syrora.OneApp.Lib.User.Contracts.Consent.Toggle;
using Syrora.OneApp.Module.Contracts.HearingAids;
using Syrora.OneApp.Module.Contracts.Startup.Tabs.BadgeNotification;
using Syrora.OneApp.Module.HearingAids.Core.Battery.Logpoints;
using Syrora.OneApp.Module.HearingAids.Core.Battery.Notifications.Consents;

namespace Syrora.OneApp.Module.HearingAids.Core;

public static class HearingAidsCoreComposition
{
   public static void Configure(IRegistrator registrator)
   {
      // The facade is registered once as a singleton so that both mappings below resolve to this
      // one shared instance; the mappings depend on this registration existing.
      registrator.Register<HearingAidsFacade>(Reuse.Singleton);
      registrator.RegisterMapping<IHearingAidsFacade, HearingAidsFacade>();
      registrator.RegisterMapping<IEntryPointNavigationFlow, HearingAidsFacade>();

      // No reuse argument is given, so the monitor takes the container's default reuse, unlike the
      // explicit singleton above.
      registrator.Register<IHearingAidsStatusMonitor, HearingAidsStatusMonitor>();

      // Battery notifications
      registrator.RegisterMany<BatteryNotificationsLogger>();

      // Battery display time tracking
      registrator.Register<IBatteryDisplayTimeTracker, BatteryDisplayTimeTracker>();

      // Each helper adds to the same registrator, so multi-registered services such as
      // IToggleConsent collect entries from these helpers and from the lines after them.
      RegisterHIVolumePersistency(registrator);
      RegisterFindMyHearingAids(registrator);
      RegisterDoubleTap(registrator);
      RegisterBatteryNotifications(registrator);
      RegisterPlatformDependencies(registrator);

      // This is one of several IToggleConsent registrations; the others come from the volume,
      // double-tap and battery helpers.
      registrator.Register<IToggleConsent, KeepAliveToggleConsent>();
      
      // Local storage migration
      registrator.Register<IMauiPreferenceMigrationWorker, FmhaLocalStorageMigrationWorker>();
   }

   private static void RegisterHIVolumePersistency(IRegistrator registrator)
   {
      registrator.Register<IHIVolumePersistencyStatusController, HIVolumePersistencyStatusController>(Reuse.Singleton);
      // RegisterMany exposes the logger under the service types DryIoc derives from it, and all of
      // them are backed by one singleton.
      registrator.RegisterMany<HIVolumePersistencyLogger>(Reuse.Singleton);
      registrator.Register<IToggleConsent, HIVolumePersistencyToggleConsent>();
   }
   
   private static void RegisterDoubleTap(IRegistrator registrator)
   {
      registrator.Register<TapCallControlManager>(Reuse.Singleton);
      // The mapping reuses the singleton registered on the previous line, so resolving the
      // interface never builds a second manager.
      registrator.RegisterMapping<ITapCallControlManager, TapCallControlManager>();
      registrator.Register<IToggleConsent, DoubleTapToggleConsent>();
      registrator.Register<IAppReadyService, TapCallControlEventLogger>();
   }

   private static void RegisterBatteryNotifications(IRegistrator registrator)
   {
      registrator.Register<IBadgeNotificationSource, BatteryLowNotificationSource>(Reuse.Singleton);
      registrator.Register<IAppReadyService, BatteryNotificationTrigger>(Reuse.Singleton);
      registrator.Register<IToggleConsent, FiftyPercentBatteryNotificationToggleConsent>();
      registrator.Register<IToggleConsent, ThirtyPercentBatteryNotificationToggleConsent>();
      registrator.Register<IToggleConsent, TwentyPercentBatteryNotificationToggleConsent>();
      registrator.Register<IToggleConsent, TenPercentBatteryNotificationToggleConsent>();
      registrator.Register<IToggleConsent, LowBatteryNotificationToggleConsent>();
      // The consent manager is registered once and mapped to two interfaces below, so the instance
      // answering consent queries is the same one run as an app-ready service.
      registrator.Register<BatteryNotificationsConsentManager>(Reuse.Singleton);
      registrator.RegisterMapping<IBatteryNotificationConsentManager, BatteryNotificationsConsentManager>();
      registrator.RegisterMapping<IAppReadyService, BatteryNotificationsConsentManager>();
      registrator.Register<IBatteryNotificationsDispatcher, BatteryNotificationsDispatcher>(Reuse.Singleton);
   }

   private static void RegisterFindMyHearingAids(IRegistrator registrator)
   {
      // The permission flow, location provider and signal tracker are singletons, while the find
      // flow, geocoding wrapper, storage and map-position provider take the default reuse.
      registrator.Register<IPermissionFlow, PermissionFlow>(Reuse.Singleton);
      registrator.Register<IFindMyHearingAidsFlow, FindMyHearingAidsFlow>();

      registrator.Register<IUserLocationProvider, UserLocationProvider>(Reuse.Singleton);

      registrator.Register<IGeoCodingWrapper, GeoCodingWrapper>();

      registrator.RegisterMany<FmhaMonitor>(Reuse.Singleton);
      registrator.Register<IFmhaLocalStorage, FmhaLocalStorage>();

      registrator.Register<ISignalStrengthTracker, SignalStrengthTracker>(Reuse.Singleton);
      registrator.Register<IMapInitialPositionProvider, MapInitialPositionProvider>();

      // Use gives the container the MAUI default geocoding and geolocation instances directly
      // instead of having it construct implementations.
      registrator.Use<IGeocoding>(Geocoding.Default);
      registrator.Use<IGeolocation>(Geolocation.Default);
      
      // Register for masking geolocation coordinates in logs
      registrator.Register<ILogSensitiveDataMasker, LocationSensitiveDataMasker>();
   }

   private static void RegisterPlatformDependencies(IRegistrator registrator)
   {
      // Only the keep-alive logger is registered here, as a singleton.
      registrator.RegisterMany<KeepAliveLogger>(Reuse.Singleton);
   }
}
