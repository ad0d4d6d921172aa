/*
 * A single-method contract for clearing the browser cache.
 */
namespace Galmeria.RemoteAssistance.IdentityClientInterface
{
    public interface ILogoutHelper
    {
        void ClearBrowserCache();
    }
}
