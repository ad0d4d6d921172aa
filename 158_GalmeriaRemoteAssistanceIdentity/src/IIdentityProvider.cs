/*
 * Returns an authorization header for a chosen PolicyType, ends the session through Logout, and
 * exposes user details such as Email, UserName, UserRegion and Oid.
 */
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Galmeria.RemoteAssistance.IdentityClientInterface
{
    public interface IIdentityProvider
    {
        Task<AuthenticationHeaderValue> GetToken(PolicyType policyType, IDictionary<string, string> parameters = null);

        Task Logout();

        string Email { get; }

        bool IsHcp { get; }

        string UserName { get; }

        string UserRegion { get; }

        string UserCountry { get; }

        string Oid { get; }
    }
}
