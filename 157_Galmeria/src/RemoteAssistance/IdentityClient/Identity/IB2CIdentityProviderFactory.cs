/*
 * Declares the factory contract: optionally set explicit credentials, then obtain the shared
 * identity provider.
 */
using Galmeria.RemoteAssistance.IdentityClientInterface;

namespace Galmeria.RemoteAssistance.IdentityClient.Identity
{
    public interface IB2CIdentityProviderFactory
    {
        IIdentityProvider CreateProvider();
        void ConfigureNonInteractive(string userName, string password);
    }
}
