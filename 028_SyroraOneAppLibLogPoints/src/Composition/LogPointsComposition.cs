/*
 * Registers the log points services in a DryIoc registrator, each as a singleton or as a mapping
 * onto one. The engine's wrapper is built from the container's ISettingsProvider, one
 * AnalyticsCore instance answers both IAnalyticsCore and IDataEventAnalytics, and each feature
 * event logger is registered once under the service types RegisterMany gives it. Only registration
 * happens here; nothing is resolved.
 */
using DryIoc;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.LogPoints.Configuration;
using Syrora.OneApp.Lib.LogPoints.Core;
using Syrora.OneApp.Lib.LogPoints.Core.Configuration;
using Syrora.OneApp.Lib.LogPoints.Core.Features.Application;
using Syrora.OneApp.Lib.LogPoints.Core.Features.Consent;
using Syrora.OneApp.Lib.LogPoints.Core.Features.Disruption;
using Syrora.OneApp.Lib.LogPoints.Core.Features.PairingFlow;
using Syrora.OneApp.Lib.LogPoints.Core.Features.Troubleshooting;
using Syrora.OneApp.Lib.LogPoints.Core.Features.UI;
using Syrora.OneApp.Lib.LogPoints.Core.Features.User;
using Syrora.OneApp.Lib.LogPoints.Core.ModuleIdentification;
using Syrora.OneApp.Lib.LogPoints.Features.MobileDevice;
using Syrora.OneApp.Lib.LogPoints.Features.Notifications;
using Galmeria.DataDriven.Analytics.Base.Logging;
using Galmeria.DataDriven.Analytics.Config;

namespace Syrora.OneApp.Lib.LogPoints.Composition;

/// <summary>
/// Registers the log points: the analytics engine behind its wrapper and core (one core for the
/// event loggers and the country changes), its settings and configuration, and the feature event
/// loggers.
/// </summary>
public static class LogPointsComposition
{
    public static void Configure(IRegistrator registrator)
    {
        registrator.Register<ISettingsProvider, AnalyticsSettingsProvider>(Reuse.Singleton);
        registrator.Register<ILogger, AnalyticsLogger>(Reuse.Singleton);
        registrator.Register<IAnalyticsWhitelistProvider, AnalyticsWhitelistProvider>(Reuse.Singleton);
        registrator.Register<IAnalyticsConfigurationProvider, AnalyticsConfigurationProvider>(Reuse.Singleton);
        // Made.Of pins the public constructor, so the container supplies ISettingsProvider and the
        // wrapper builds its own LogPointsAnalytics; the internal constructor taking an
        // AnalyticsUniform is not used by the container.
        registrator.Register<IAnalyticsWrapper, AnalyticsWrapper>(Reuse.Singleton, made: Made.Of(() => new AnalyticsWrapper(Arg.Of<ISettingsProvider>())));
        // The core is registered by its concrete type first because RegisterMapping needs that
        // registration to exist; moving the mappings above this line makes DryIoc throw.
        registrator.Register<AnalyticsCore>(Reuse.Singleton);
        registrator.RegisterMapping<IAnalyticsCore, AnalyticsCore>();
        // Both mappings reuse the one singleton factory, so resolving IAnalyticsCore and
        // IDataEventAnalytics returns the same AnalyticsCore object.
        registrator.RegisterMapping<IDataEventAnalytics, AnalyticsCore>();
        registrator.Register<IDataAnalyticsSessionIdProvider, DataAnalyticsSessionIdProvider>(Reuse.Singleton);
        registrator.RegisterMany<ModuleIdentifyStateTracker>(Reuse.Singleton);
        registrator.Register<ILogPointsDataEventFactory, LogPointsDataEventFactory>(Reuse.Singleton);
        registrator.Register<IApplicationPerformanceEventValidator, ApplicationPerformanceEventValidator>(Reuse.Singleton);

        // RegisterMany puts one singleton factory behind every service type it registers for a
        // logger, so all of those types share a single instance.
        registrator.RegisterMany<ConsentEventLogger>(Reuse.Singleton);
        registrator.RegisterMany<UIEventLogger>(Reuse.Singleton);
        registrator.RegisterMany<TroubleshootingEventLogger>(Reuse.Singleton);
        registrator.RegisterMany<ConnectivityEventLogger>(Reuse.Singleton);
        registrator.RegisterMany<Syrora.OneApp.Lib.LogPoints.Core.Features.Pairing.PairingEventLogger>(Reuse.Singleton);
        registrator.RegisterMany<UserEventLogger>(Reuse.Singleton);
        registrator.RegisterMany<PrivacyNoticeEventLogger>(Reuse.Singleton);
        registrator.RegisterMany<NotificationEventLogger>(Reuse.Singleton);
        registrator.RegisterMany<MobileDeviceEventLogger>(Reuse.Singleton);
        registrator.RegisterMany<Syrora.OneApp.Lib.LogPoints.Core.Features.RemoteControl.RemoteControlEventLogger>(Reuse.Singleton);
        registrator.RegisterMany<Syrora.OneApp.Lib.LogPoints.Core.Features.RemoteAssistance.RemoteAssistanceEventLogger>(Reuse.Singleton);
        registrator.RegisterMany<Syrora.OneApp.Lib.LogPoints.Features.HearingFitness.HearingFitnessEventLogger>(Reuse.Singleton);
        registrator.RegisterMany<Syrora.OneApp.Lib.LogPoints.Features.HearingAids.HearingAidsEventLogger>(Reuse.Singleton);
        registrator.RegisterMany<Syrora.OneApp.Lib.LogPoints.Features.InAppNotification.InAppNotificationEventLogger>(Reuse.Singleton);
        registrator.RegisterMany<Syrora.OneApp.Lib.LogPoints.Features.AppRating.AppRatingEventLogger>(Reuse.Singleton);
        // DisruptionEventLogger is exposed only as IAppStartService, unlike the RegisterMany
        // loggers above.
        registrator.Register<IAppStartService, DisruptionEventLogger>(Reuse.Singleton);
        registrator.Register<Syrora.OneApp.Lib.LogPoints.Contracts.Features.Disruptions.IDisruptionsLogger, DisruptionsLogger>(Reuse.Singleton);
    }
}
