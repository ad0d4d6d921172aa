/*
 * Gives the identity client a parent window handle and the token cache settings.
 */
namespace Galmeria.RemoteAssistance.IdentityClientInterface
{
    public interface IEnvironmentPlatform
    {
        object GetParentWindowHandle();

        PersistentTokenCacheOptions PersistentTokenCacheOptions { get; }
    }
}
