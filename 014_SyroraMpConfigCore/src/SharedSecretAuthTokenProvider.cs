/*
 * Returns the configured reader secret as the authentication token, which is null when
 * ReaderSecret holds null.
 */
namespace Syrora.MpConfig.Core;

public class SharedSecretAuthTokenProvider : IAuthTokenProvider
{
    private readonly IPcsConfigurationProvider pcsConfigurationProvider;
    
    public SharedSecretAuthTokenProvider(IPcsConfigurationProvider pcsConfigurationProvider)
    {
        this.pcsConfigurationProvider = pcsConfigurationProvider;
    }

    public string? GetAuthToken()
    {
        return pcsConfigurationProvider.ReaderSecret;
    }
}
