namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.ConsentService.Contracts
{
    public enum ConsentServiceErrorCode
    {
        /// Consent Service is temporarily down or unable to contact, 408 Timeout Status Code
        ServiceNotAvailable,

        /// Not a valid email according to Consent Service API
        InvalidEmail
    }
}
