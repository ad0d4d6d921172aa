namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.OneCustomer.Contracts
{
    public enum OneCustomerErrorCode
    {
        /// One Customer temporarily down or unable to contact, 408 Timeout Status Code
        ServiceNotAvailable,

        /// Not a valid email according to One Customer
        InvalidEmail,

        /// User not found in this tenant
        UserNotExistsInTenant
    }
}
