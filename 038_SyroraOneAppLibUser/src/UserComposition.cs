/*
 * Wires the user library into a DryIoc container. Configure calls four helpers in turn, for
 * account, identity providers, consent and data location. Each shown helper maps a contract to an
 * implementation, either with Reuse.Singleton or with the container's default reuse.
 */
namespace Syrora.OneApp.Lib.User
{
    using global::Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
    using global::Syrora.OneApp.Lib.User.Authentication;
    using global::Syrora.OneApp.Lib.User.Authentication.Identity.CapabilityApi;
    using global::Syrora.OneApp.Lib.User.Authentication.Msal;
    using global::Syrora.OneApp.Lib.User.Authentication.OneCustomer;
    using global::Syrora.OneApp.Lib.User.Authentication.Token;
    using global::Syrora.OneApp.Lib.User.Consent.Cache;
    using global::DryIoc;
    using global::Syrora.OneApp.Lib.User.Consent.Cache.TimeMeasure;
    using global::Syrora.OneApp.Lib.User.Consent;
    using global::Syrora.OneApp.Lib.User.Consent.Api;
    using global::Syrora.OneApp.Lib.User.Contracts.Authentication;
    using global::Syrora.OneApp.Lib.User.Contracts.DataLocation;
    using global::Syrora.OneApp.Lib.User.Contracts.Authentication.Token;
    using global::Syrora.OneApp.Lib.User.DataLocation;

    /// <summary>
    /// This class provides compositional utilities for the User Library.
    /// </summary>
    public static partial class UserComposition
    {
        /// <summary>
        /// Configures underlying library for user management.
        /// </summary>
        /// <param name="registrator">
        /// The registrator where configuration will be provided.
        /// </param>
        public static void Configure(IRegistrator registrator)
        {
            RegisterAccount(registrator);
            RegisterIdentityProviders(registrator);
            RegisterConsent(registrator);
            RegisterDataLocation(registrator);
        }

        private static void RegisterAccount(IRegistrator registrator)
        {
            registrator.Register<IOneCustomerServiceProvider, OneCustomerServiceProvider>();
            registrator.Register<IIdentityConfigurationProvider, IdentityConfigurationProvider>(Reuse.Singleton);
            registrator.Register<IPublicClientApplicationFactory, PublicClientApplicationFactory>(Reuse.Singleton);
            // RegisterMany exposes one UserLocalization singleton under the service types DryIoc
            // infers from the class.
            registrator.RegisterMany<UserLocalization>(Reuse.Singleton);
            registrator.Register<IPublicClientApplicationProvider, PublicClientApplicationProvider>();
            // Registered under the general app-start contract, so AccountCacheCleaner sits
            // alongside any other IAppStartService registrations.
            registrator.Register<IAppStartService, AccountCacheCleaner>();
        }

        private static void RegisterIdentityProviders(IRegistrator registrator)
        {
            // DryIoc keeps reuse per registration. B2CTokenProvider therefore gives one singleton
            // when resolved by its class and a separate one through ITokenProvider. A concrete
            // B2CAuthenticationManager uses default reuse, unlike the IAuthenticationManager
            // singleton.
            registrator.Register<B2CAuthenticationManager>();
            registrator.Register<B2CTokenProvider>(Reuse.Singleton);
            registrator.Register<ITokenProvider, B2CTokenProvider>(Reuse.Singleton);
            registrator.Register<IAuthenticationManager, B2CAuthenticationManager>(Reuse.Singleton);
        }

        private enum ConsentCacheKind
        {
            Permanent
        }

        private static void RegisterDataLocation(IRegistrator registrator)
        {
            // These two use default reuse, so each resolution follows the container's rules rather
            // than sharing one instance.
            registrator.Register<IDataLocationService, DataLocationService>();
            registrator.Register<IPredictedDataResidencyProvider, PredictedDataResidencyProvider>();
        }

        /// <summary>
        /// Members take the implicit values 0 to 3 in order.
        /// </summary>
        private enum ConsentStorageKind
        {
            Local,
            Setting,
            Service,
            Default
        }
    }
}
