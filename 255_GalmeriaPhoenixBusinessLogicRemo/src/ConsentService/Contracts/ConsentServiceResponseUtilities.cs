/*
 * Maps the Code string of a consent-service 400 body to an error code. Only "InvalidParameter"
 * becomes InvalidEmail; every other value, null included, becomes ServiceNotAvailable.
 */
namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.ConsentService.Contracts
{
    internal class ConsentServiceBadRequestResponse
    {
        public string Code { get; set; }
        public string Error { get; set; }
    }

    internal static class ConsentServiceResponseUtilities
    {
        const string InvalidEmail = "InvalidParameter";

        public static ConsentServiceErrorCode ErrorStringToCode(string b2CErrorCode)
        {
            return b2CErrorCode switch
            {
                InvalidEmail => ConsentServiceErrorCode.InvalidEmail,
                _ => ConsentServiceErrorCode.ServiceNotAvailable
            };
        }
    }
}
