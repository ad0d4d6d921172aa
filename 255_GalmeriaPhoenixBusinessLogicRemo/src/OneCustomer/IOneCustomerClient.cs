/*
 * Contract for requesting a reset password email for an address, returning the result
 * asynchronously.
 */
using System.Threading.Tasks;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.OneCustomer
{
    public interface IOneCustomerClient
    {
        Task<ResetPasswordRequestResult> SendResetPasswordEmailRequestAsync(string email);
    }
}
