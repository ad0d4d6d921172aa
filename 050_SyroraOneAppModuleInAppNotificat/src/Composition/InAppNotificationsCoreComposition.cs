/*
 * Registers the module's core services in the DryIoc container. Each RegisterMany call exposes one
 * singleton implementation under two service interfaces.
 */
using DryIoc;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink;
using Syrora.OneApp.Module.Contracts.InAppNotifications;
using Syrora.OneApp.Module.InAppNotifications.Core.Ccs;
using Syrora.OneApp.Module.InAppNotifications.Core.DeepLinks;
using Syrora.OneApp.Module.InAppNotifications.Core.Flow;
using Syrora.OneApp.Module.InAppNotifications.Core.InAppCommunicationApi;
using Syrora.OneApp.Module.InAppNotifications.Core.InAppCommunicationApi.ParamProviders;
using Syrora.OneApp.Module.InAppNotifications.Core.MarketingCommunication;
using Syrora.OneApp.Module.InAppNotifications.Core.Storage;

namespace Syrora.OneApp.Module.InAppNotifications.Core.Composition;

public static class InAppNotificationsCoreComposition
{
    public static void Configure(IRegistrator registrator)
    {
        // The flow and the facade resolve to the same singleton, so both interfaces reach one
        // object.
        registrator.RegisterMany(new[] { typeof(IInAppNotificationsFlow), typeof(IInAppNotificationsFacade) },
            typeof(InAppNotificationsFlow), Reuse.Singleton);
        registrator.Register<IMarketingCommunicationService, MarketingCommunicationService>(Reuse.Singleton);
        // Requesting messages and observing request records both go to one shared provider
        // instance.
        registrator.RegisterMany(new[] { typeof(IMarketingCommunicationProvider), typeof(IMarketingCommunicationRequestObservable) },
            typeof(MarketingCommunicationProvider), Reuse.Singleton);
        // These registrations pass no reuse, so DryIoc's transient default applies: each
        // resolution creates a new instance.
        registrator.Register<IInAppNotificationsCapabilityProvider, InAppNotificationsCapabilityProvider>();
        registrator.Register<IInAppCommunicationApiCache, InAppCommunicationApiCache>();
        registrator.Register<IParamProvidersFacade, ParamProviderFacade>();
        registrator.Register<IHiParamsProvider, HiParamsProvider>();
        registrator.Register<IDeepLinkAction, MarketingCommunicationDetailDeepLinkAction>();
    }
}
