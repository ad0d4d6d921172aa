/*
 * Declares an internal source of identity settings: each async method yields one configuration or
 * parameter object for third-party authorization, public client setup, token acquisition, sign-up,
 * password reset, account deletion or data location, wrapped in an OperationResult rather than
 * returned bare.
 */
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;

namespace Syrora.OneApp.Lib.User.Authentication.Identity.CapabilityApi;

internal interface IIdentityConfigurationProvider
{
    Task<OperationResult<IThirdPartyAuthorizationConfiguration>> GetThirdPartyAuthorizationConfigurationAsync();

    Task<OperationResult<IPublicClientApplicationConfiguration>> GetIPublicClientApplicationConfigurationAsync();

    Task<OperationResult<ITokenAcquisitionConfiguration>> GetTokenAcquisitionConfigurationAsync();

    Task<OperationResult<ISignUpParameters>> GetSignUpParametersAsync();

    Task<OperationResult<IResetPasswordParameters>> GetResetPasswordParametersAsync();

    Task<OperationResult<IDeleteAccountParameters>> GetDeleteAccountParametersAsync();

    Task<OperationResult<IDataLocationParameters>> GetDataLocationParametersAsync();
}
