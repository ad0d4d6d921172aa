/*
 * Registers the consent services with the DryIoc container. The storages and caches are separate
 * keyed singletons that take each other by key, so each link's place in the chain is set by the
 * key its constructor argument asks for.
 */
namespace Syrora.OneApp.Lib.User
{
    using global::DryIoc;
    using global::Syrora.OneApp.Lib.Storage.Contracts.Migration;
    using global::Syrora.OneApp.Lib.User.Consent;
    using global::Syrora.OneApp.Lib.User.Consent.Api;
    using global::Syrora.OneApp.Lib.User.Consent.Cache;
    using global::Syrora.OneApp.Lib.User.Consent.Cache.TimeMeasure;
    using global::Syrora.OneApp.Lib.User.Consent.Storage;
    using global::Syrora.OneApp.Lib.User.Contracts.Authentication;
    using global::Syrora.OneApp.Lib.User.Contracts.Consent;

    public static partial class UserComposition
    {
        /// <summary>
        /// Consents are looked up along a chain: anonymous consents are kept locally, local settings
        /// next, and personal consents go through the cache to the consent service; whatever no link
        /// handles ends at the default storage (Unknown).
        /// </summary>
        private static void RegisterConsent(IRegistrator registrator)
        {
            registrator.Register<IConsentDefinitionProvider, ConsentDefinitionProvider>(Reuse.Singleton);
            registrator.Register<IConsentRetryPolicy, ConsentRetryPolicy>(Reuse.Singleton);
            // RegisterMany registers the wrapper under the types it implements, non-public
            // interfaces included, all sharing one singleton instance.
            registrator.RegisterMany<ConsentServiceWrapper>(Reuse.Singleton, nonPublicServiceTypes: true);
            registrator.Register<ITimeMeasureFactory, TimeMeasureFactory>(Reuse.Singleton);

            // Keyed, so only the volatile cache below receives the permanent one; an unkeyed
            // IConsentCache request gets the volatile cache wrapped around it.
            registrator.Register<IConsentCache, ConsentCachePermanent>(Reuse.Singleton, serviceKey: ConsentCacheKind.Permanent);
            registrator.Register<IConsentCache>(Reuse.Singleton, made: Made.Of(() => new ConsentCacheVolatile(
                Arg.Of<IConsentCache>(ConsentCacheKind.Permanent), Arg.Of<ITimeMeasureFactory>())));

            // Default is the end of the chain: the service link below takes it as its fallback.
            registrator.Register<IConsentStorage, ConsentStorageDefault>(Reuse.Singleton, serviceKey: ConsentStorageKind.Default);
            // The Service link puts the unkeyed cache (volatile over permanent) in front of a
            // ConsentStorageService that is built inline, not registered, and falls back to
            // Default.
            registrator.Register<IConsentStorage>(Reuse.Singleton, serviceKey: ConsentStorageKind.Service, made: Made.Of(() => new ConsentStorageCache(
                Arg.Of<IConsentCache>(), new ConsentStorageService(Arg.Of<IConsentServiceWrapper>(), Arg.Of<IConsentStorage>(ConsentStorageKind.Default)),
                Arg.Of<IAuthenticationManager>())));
            // Setting and Local read the same ConsentStatusStoreable repository; Setting passes on
            // to Service and Local to Setting.
            registrator.Register<IConsentStorage>(Reuse.Singleton, serviceKey: ConsentStorageKind.Setting, made: Made.Of(() => new ConsentStorageLocalSetting(
                Arg.Of<Storage.Contracts.Database.IRepository<ConsentStatusStoreable>>(), Arg.Of<IConsentStorage>(ConsentStorageKind.Service))));
            registrator.Register<IConsentStorage>(Reuse.Singleton, serviceKey: ConsentStorageKind.Local, made: Made.Of(() => new ConsentStorageLocalData(
                Arg.Of<Storage.Contracts.Database.IRepository<ConsentStatusStoreable>>(), Arg.Of<IConsentStorage>(ConsentStorageKind.Setting))));
            // An unkeyed IConsentStorage request resolves to Local, so consumers enter at the
            // head: Local, Setting, Service, Default.
            registrator.RegisterMapping<IConsentStorage, IConsentStorage>(registeredServiceKey: ConsentStorageKind.Local);

            // Two workers under one interface and without a reuse, so the container's default
            // reuse applies and a collection request returns both.
            registrator.Register<IMigrationWorker, ConsentDefinitionMigrationWorker>();
            registrator.Register<IMigrationWorker, ConsentPermanentCacheMigrationWorker>();
        }
    }
}
