/*
 * Immutable request body for the reset-password call. OneCustomerClient serializes it as camelCase
 * JSON (email, clientId, tenant, redirectUrl, cultureCode) and leaves out a null Email.
 */
namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.OneCustomer.Contracts
{
    public class OneCustomerRequest
    {
        public OneCustomerRequest(string? email, string clientId, string tenant, string redirectUrl, string cultureCode)
        {
            Email = email;
            ClientId = clientId;
            Tenant = tenant;
            RedirectUrl = redirectUrl;
            CultureCode = cultureCode;
        }

        public string? Email { get; }
        public string ClientId { get; }
        public string Tenant { get; }
        public string RedirectUrl { get; }
        public string CultureCode { get; }
    }
}
