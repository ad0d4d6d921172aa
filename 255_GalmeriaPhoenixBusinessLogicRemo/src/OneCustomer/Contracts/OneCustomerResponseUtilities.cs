/*
 * Maps the Code of a OneCustomer 400 body to an error code. "InvalidEmail" and
 * "UserNotExistsInTenant" map to the matching codes; any other value, null included, maps to
 * ServiceNotAvailable.
 */
namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.OneCustomer.Contracts
{
    internal static class OneCustomerResponseUtilities
    {
        const string InvalidEmailCode = "InvalidEmail";
        const string UserNotExistsInTenant = "UserNotExistsInTenant";

        public static OneCustomerErrorCode ErrorStringToCode(string b2CErrorCode)
        {
            return b2CErrorCode switch
            {
                InvalidEmailCode => OneCustomerErrorCode.InvalidEmail,
                UserNotExistsInTenant => OneCustomerErrorCode.UserNotExistsInTenant,
                _ => OneCustomerErrorCode.ServiceNotAvailable
            };
        }
    }
}
