/*
 * Reads the identity capability data through the capability client and gives each caller a typed
 * view of it as an operation result. Every public getter hands one generic helper a selector. All
 * but one selector return the whole DTO, which implements each requested settings interface, while
 * the third-party getter returns its nested authorization section. A result other than a retrieved
 * capability, or any exception, becomes a failed result, so these getters report errors instead of
 * throwing.
 */
using System;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Networking.Contracts.CCS;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Result;

namespace Syrora.OneApp.Lib.User.Authentication.Identity.CapabilityApi;

internal sealed class IdentityConfigurationProvider : IIdentityConfigurationProvider
{
    private readonly ICapabilityClient<IdentityCapabilityDto> _capabilityClient;

    public IdentityConfigurationProvider(ICapabilityClient<IdentityCapabilityDto> capabilityClient)
    {
        _capabilityClient = capabilityClient;
    }

    public async Task<OperationResult<IThirdPartyAuthorizationConfiguration>>
        GetThirdPartyAuthorizationConfigurationAsync()
    {
        var result =
            await GetConfigurationAsync<IThirdPartyAuthorizationConfiguration>(data => data.ThirdPartyAuthorization!);
        return result;
    }

    public async Task<OperationResult<IPublicClientApplicationConfiguration>>
        GetIPublicClientApplicationConfigurationAsync()
    {
        var result =
            await GetConfigurationAsync<IPublicClientApplicationConfiguration>(data => data);
        return result;
    }

    public async Task<OperationResult<ITokenAcquisitionConfiguration>> GetTokenAcquisitionConfigurationAsync()
    {
        var result =
            await GetConfigurationAsync<ITokenAcquisitionConfiguration>(data => data);
        return result;
    }

    public async Task<OperationResult<ISignUpParameters>> GetSignUpParametersAsync()
    {
        var result = await GetConfigurationAsync<ISignUpParameters>(data => data);
        return result;
    }

    public async Task<OperationResult<IResetPasswordParameters>> GetResetPasswordParametersAsync()
    {
        var result = await GetConfigurationAsync<IResetPasswordParameters>(data => data);
        return result;
    }

    public async Task<OperationResult<IDeleteAccountParameters>> GetDeleteAccountParametersAsync()
    {
        var result = await GetConfigurationAsync<IDeleteAccountParameters>(data => data);
        return result;
    }

    public async Task<OperationResult<IDataLocationParameters>> GetDataLocationParametersAsync()
    {
        var result = await GetConfigurationAsync<IDataLocationParameters>(data => data);
        return result;
    }

    private async Task<OperationResult<TIdentityCapability>> GetConfigurationAsync<TIdentityCapability>(
        Func<IdentityCapabilityDto, TIdentityCapability> downloadedResultSelector)
    {
        try
        {
            var result = await _capabilityClient.GetCapabilityData();
            // Only a retrieved capability counts as success, and every other result kind maps to
            // the same fixed failure message.
            return result switch
            {
                CapabilityRetrieved<IdentityCapabilityDto> capabilityData =>
                    OperationResult.Success(downloadedResultSelector(capabilityData.CapabilityDto)),
                _ => OperationResult.Failed<TIdentityCapability>("Could not download identity configuration")
            };
        }
        catch (Exception e)
        {
            // The selector runs inside the try, so its exceptions also become a failed result
            // carrying the exception message.
            return OperationResult.Failed<TIdentityCapability>(e.Message);
        }
    }
}
