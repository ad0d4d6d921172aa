/*
 * Declares B2C login by user name and password or by refresh token, each returning a dictionary of
 * named values.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Galmeria.RemoteAssistance.IdentityClientInterface;

namespace Galmeria.UserAccountLoginWrapper
{
    internal interface IB2CHelper
    {
        Task<IDictionary<string, object>> Login(string user, string password);

        Task<IDictionary<string, object>> Login(string refreshToken);
    }
}
