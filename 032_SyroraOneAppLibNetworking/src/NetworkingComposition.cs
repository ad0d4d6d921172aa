using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using Syrora.OneApp.Lib.Networking.CCS;
using Syrora.OneApp.Lib.Networking.CCS.Caching;
using Syrora.OneApp.Lib.Networking.CCS.Configuration;
using Syrora.OneApp.Lib.Networking.CCS.Configuration.Providers;
using Syrora.OneApp.Lib.Networking.Contracts;
using Syrora.OneApp.Lib.Networking.Contracts.CCS;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Caching;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;
using Syrora.OneApp.Lib.Networking.Contracts.ConsumerSupport;
using Syrora.OneApp.Lib.Networking.Contracts.CoreDumps;
using Syrora.OneApp.Lib.Networking.Contracts.ExternalLinks.LocalizedLinks;
using Syrora.OneApp.Lib.Networking.Contracts.ExternalLinks.WebLink;
using Syrora.OneApp.Lib.Networking.Contracts.MarketingDocument;
using Syrora.OneApp.Lib.Networking.Contracts.Tools;
using Syrora.OneApp.Lib.Networking.Contracts.Tools.Mail;
using Syrora.OneApp.Lib.Networking.Contracts.Tools.Rest;
using Syrora.OneApp.Lib.Networking.CoreDumps;
using Syrora.OneApp.Lib.Networking.ConsumerSupport;
using Syrora.OneApp.Lib.Networking.ExternalLinks;
using Syrora.OneApp.Lib.Networking.ExternalLinks.WebLink;
using Syrora.OneApp.Lib.Networking.FeatureToggle;
using Syrora.OneApp.Lib.Networking.MarketingDocument;
using Syrora.OneApp.Lib.Networking.Tools;
using Syrora.OneApp.Lib.Networking.Tools.NetworkStateProvider;
using Syrora.OneApp.Lib.Networking.Tools.Rest;
using DryIoc;
using Microsoft.Maui.ApplicationModel;
using Polly;
using Polly.Caching;
using Polly.Caching.Memory;

namespace Syrora.OneApp.Lib.Networking
{
    /// <summary>
    /// Single entry point that wires the networking layer into DryIoc; registrations without a
    /// Reuse argument use DryIoc's default transient reuse, so each resolve creates a new instance.
    /// </summary>
    public static class NetworkingComposition
    {
        public static void Configure(IRegistrator registrator)
        {
            // Factories, policies and the memory cache are singletons so every client shares one
            // cache and one set of policies; a transient cache provider would lose cached entries
            // between resolves.
            registrator.Register<IRestServiceFactory, RestServiceServiceFactory>(Reuse.Singleton);
            registrator.Register<IHttpClientFactory, HttpClientFactory>(Reuse.Singleton);
            registrator.Register<IPolicyFactory, PolicyFactory>(Reuse.Singleton);
            registrator.Register<IAsyncCacheProvider, MemoryCacheProvider>(Reuse.Singleton);
            registrator.RegisterDelegate<Microsoft.Extensions.Caching.Memory.IMemoryCache>(() =>
                new Microsoft.Extensions.Caching.Memory.MemoryCache(new Microsoft.Extensions.Caching.Memory.MemoryCacheOptions()), Reuse.Singleton);
            registrator
                .Register<INetworkStateProvider, NetworkStateProvider>();
            registrator.Register<IWebBrowser, WebBrowser>();
            // The MAUI default browser is handed in as an existing instance, so the container
            // never constructs or disposes it.
            registrator.Use<IBrowser>(Browser.Default);

            registrator
                .Register<IApiCallExecutor, ApiCallExecutor>();

            registrator
                .Register<IMailComposer, MailComposer>();

            registrator
                .Register<IAppMessageSource<AppMessage>, NetworkDisconnectedMessageSource>();

            // Singleton, unlike the other facades, so whatever state it holds lives for the whole
            // app session.
#if ANDROID
            registrator.Register<IApplicationStoreLinkFacade, ApplicationStoreLinkFacade>(Reuse.Singleton);
#endif

            registrator
                .Register<IConsumerSupportEmailFacade, ConsumerSupportEmailFacade>();

            registrator
                .Register<IMarketingDocumentExplorer, MarketingDocumentExplorer>();
            registrator
                .Register<IMarketingDocumentStorageFacade, MarketingDocumentStorageFacade>();
            //ccs
            registrator.Register(typeof(ICcsDataDownloader<>), typeof(CcsDataDownloader<>));
            // Decorator setup wraps only the data location downloader; every other capability type
            // still resolves the plain open generic CcsDataDownloader.
            registrator.Register<ICcsDataDownloader<DataLocationCapabilityDto>, DataLocationDataDownloaderDecorator>(setup: Setup.Decorator);
                
            registrator
                .Register<ILinkSelector, LinkSelector>();
            // One client instance per closed capability type, shared app-wide.
            registrator.Register(typeof(ICapabilityClient<>),
                typeof(CapabilityClient<>),
                Reuse.Singleton);
            registrator
                .Register<IDataLocationRequestFactory, DataLocationRequestFactory>();
            registrator.Register<IDefaultRequestFactory, DefaultRequestFactory>(Reuse.Singleton);
            registrator
                .Register<ISignInRequestFactory, SignInRequestFactory>();

            // Singleton per closed type so cached capability data survives across resolves of its
            // users.
            registrator.Register(typeof(ICacheProvider<>),
                typeof(CacheProvider<>),
                Reuse.Singleton);
            // Transient, so any ETag state must be kept in the storage it writes to rather than in
            // the instance.
            registrator
                .Register<IETagStorage, ETagStorage>();
           
           
            registrator.Register<IFeatureToggleService, FeatureToggleService>();
            registrator.Register<ICoreDumpsService, CoreDumpsService>();
        
            // One shared instance is registered and then mapped to both interfaces, so a value set
            // through the setter is visible to every reader; registering each interface separately
            // would create two unrelated instances.
            registrator.Register<UserLocalizationParameterProvider>(Reuse.Singleton);
            registrator.RegisterMapping<IUserLocalizationParameterProvider, UserLocalizationParameterProvider>();
            registrator.RegisterMapping<IUserLocalizationParameterSetter, UserLocalizationParameterProvider>();

            // Providers are registered after the generic CCS services they depend on; DryIoc
            // resolves lazily, so the order matters only for readability.
            RegisterConfigurationProviders(registrator);
        }

        /// <summary>
        /// Every capability DTO the app reads needs an entry here; a missing one fails only when
        /// that provider is first resolved.
        /// </summary>
        private static void RegisterConfigurationProviders(IRegistrator registrator)
        {
            registrator
                .Register<ICapabilityConfigurationProvider<ConsentCapabilityDto>, ConsentCapabilityConfigurationProvider>();
            registrator
                .Register<ICapabilityConfigurationProvider<CoreDumpLoggingCapabilityDto>,
                    CoreDumpLoggingCapabilityConfigurationProvider>();
            registrator.Register<ICapabilityConfigurationProvider<DataLocationCapabilityDto>,
                DataLocationCapabilityConfigurationProvider>();
            registrator.Register<ICapabilityConfigurationProvider<EventDataCatalogDto>,
                EventDataCatalogCapabilityConfigurationProvider>();
            registrator.Register<ICapabilityConfigurationProvider<IdentityCapabilityDto>,
                IdentityCapabilityConfigurationProvider>();
            registrator.Register<ICapabilityConfigurationProvider<InAppNotificationsCapabilityDto>,
                InAppNotificationsCapabilityConfigurationProvider>();
            registrator
                .Register<ICapabilityConfigurationProvider<KillswitchCapabilityDto>,
                    KillswitchCapabilityConfigurationProvider>();
            registrator.Register<ICapabilityConfigurationProvider<OneAppCapabilityDto>,
                OneAppCapabilityConfigurationProvider>();
            registrator.Register<ICapabilityConfigurationProvider<PcsCapabilityDto>,
                PcsCapabilityConfigurationProvider>();
            registrator
                .Register<ICapabilityConfigurationProvider<RemoteAssistanceCapabilityDto>,
                    RemoteAssistanceCapabilityConfigurationProvider>();
            registrator.Register<ICapabilityConfigurationProvider<WfuCapabilityDto>,
                WfuCapabilityConfigurationProvider>();
            registrator
                .Register<ICapabilityConfigurationProvider<AppRatingCapabilityDto>,
                    AppRatingCapabilityConfigurationProvider>();
        }
    }
}
