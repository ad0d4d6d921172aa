/*
 * Lists the account flows a caller can start asynchronously: interactive log on, log on with user
 * name and password, log off, sign up for a PolicyType, password reset and profile edit.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Galmeria.RemoteAssistance.IdentityClientInterface
{
    public interface IIdentityManagement
    {
        Task LogOnAsync(IDictionary<string, string> parameters = null);

        Task LogOnNonInteractiveAsync(string userName, string password);

        Task LogOffAsync();

        Task SignUpAsync(PolicyType policyType, IDictionary<string, string> parameters = null);

        Task ResetPasswordAsync(IDictionary<string, string> parameters = null);

        Task EditProfileAsync(IDictionary<string, string> parameters = null);
    }
}
