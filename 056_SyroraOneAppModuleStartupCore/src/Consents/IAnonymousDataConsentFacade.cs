/*
 * Reads, grants and withdraws anonymous data consent; reading may yield null.
 */
namespace Syrora.OneApp.Module.Startup.Core.Consents;

public interface IAnonymousDataConsentFacade
{
    Task<bool?> IsGrantedAsync();
    Task GrantAsync();
    Task WithdrawAsync();
}
