/*
 * Creates and caches one identity provider for B2C sign-in. It uses a non-interactive provider
 * when a user name is available and an interactive one otherwise. ConfigureNonInteractive can
 * replace or clear the cached provider with explicit credentials before CreateProvider returns it.
 * Each new provider gets a B2CConfiguration built from the shared cloud session configuration, and
 * the ConfigurationUpdated event keeps that object in sync.
 */
using System;
using Galmeria.RemoteAssistance.CloudSessionInterface;
using Galmeria.RemoteAssistance.IdentityClient.Auth;
using Galmeria.RemoteAssistance.IdentityClientInterface;

namespace Galmeria.RemoteAssistance.IdentityClient.Identity
{
    public class B2CIdentityProviderFactory : IB2CIdentityProviderFactory
    {
        private readonly Lazy<IWindowToPlatformParametersAdapter> platformParametersProvider;
        private readonly IRemoteAssistanceCloudSessionConfiguration configuration;
        private IIdentityProvider identityProvider;
        /// <summary>
        /// Password of the cached non-interactive provider, kept so ConfigureNonInteractive can
        /// tell whether the credentials changed.
        /// </summary>
        private string identityProviderPassword;

        public B2CIdentityProviderFactory(Lazy<IWindowToPlatformParametersAdapter> platformParametersProvider, IRemoteAssistanceCloudSessionConfiguration configuration)
        {
            this.platformParametersProvider = platformParametersProvider;
            this.configuration = configuration;
        }

        public void ConfigureNonInteractive(string userName, string password)
        {
            // Missing credentials clear the cache, so the next CreateProvider falls back to the
            // configuration's own user name or to the interactive provider.
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
            {
                identityProvider = null;
                return;
            }

            // The same user name and password keep the existing provider.
            if (identityProvider?.UserName == userName && identityProviderPassword == password)
            {
                return;
            }

            identityProvider = new NonInteractiveIdentityProvider(userName, password, ToB2CConfiguration(configuration));
            identityProviderPassword = password;
        }

        public IIdentityProvider CreateProvider()
        {
            // The cached provider is returned even if the configuration's user name changed later;
            // only ConfigureNonInteractive replaces or clears it.
            if (identityProvider != null)
            {
                return identityProvider;
            }

            var b2cConfiguration = ToB2CConfiguration(configuration);
            if (!string.IsNullOrEmpty(configuration.UserName))
            {
                identityProvider = new NonInteractiveIdentityProvider(configuration.UserName, configuration.UserPassword, b2cConfiguration);
                identityProviderPassword = configuration.UserPassword;
            }
            else
            {
                // The adapter is first created here, on interactive use, and the main window is
                // passed as a lambda, so it is read when that lambda is called rather than now.
                identityProvider = new IdentityProvider(b2cConfiguration, platformParametersProvider.Value.GetPlatformParametersProvider(() => configuration.MainWindow), false);
            }

            return identityProvider;
        }

        private B2CConfiguration ToB2CConfiguration(IRemoteAssistanceCloudSessionConfiguration configuration)
        {
            var b2CConfiguration = new B2CConfiguration(
                configuration.SignInPolicy,
                configuration.SignUpPolicy,
                configuration.EditProfilePolicy,
                configuration.ResetPasswordPolicy,
                configuration.AadInstanceUrl,
                configuration.ClientId,
                configuration.Tenant,
                configuration.RedirectUri,
                configuration.Scopes,
                configuration.InvitationFlowPolicy);

            // Each call subscribes a new handler, so every B2CConfiguration this factory creates
            // is updated in place when the configuration changes.
            configuration.ConfigurationUpdated += (sender, newConfiguration) =>
            {
                var newB2cConfiguration = new B2CConfiguration(
                    newConfiguration.SignInPolicy,
                    newConfiguration.SignUpPolicy,
                    newConfiguration.EditProfilePolicy,
                    newConfiguration.ResetPasswordPolicy,
                    newConfiguration.AadInstanceUrl,
                    newConfiguration.ClientId,
                    newConfiguration.Tenant,
                    newConfiguration.RedirectUri,
                    newConfiguration.Scopes,
                    newConfiguration.InvitationFlowPolicy);

                b2CConfiguration.InvokeConfigurationChanged(newB2cConfiguration);
            };

            return b2CConfiguration;
        }
    }
}
