/*
 * Adapts the OneApp token provider to the remote-assistance client's token interface, turning the
 * current auth token into an HTTP authentication header.
 */
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.User.Contracts.Authentication.Token;
using GALMERIA.RemoteAssistance.ClientInterfaces;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud;

/// <summary>
/// Implementation of <see cref="IIdentityTokenProvider"/>, which uses OneApp token provider
/// </summary>
public class CloudIdentityTokenProvider : IIdentityTokenProvider
{
    private readonly ITokenProvider _tokenProvider;

    public CloudIdentityTokenProvider(ITokenProvider tokenProvider)
    {
        _tokenProvider = tokenProvider;
    }

    /// <inheritdoc />
    public async Task<AuthenticationHeaderValue?> GetToken()
    {
        // When no token is available, the result is null instead of a header, so callers must
        // handle a missing header.
        AuthToken? auth = await _tokenProvider.GetTokenAsync();
        return auth != null ? _tokenProvider.CreateAuthenticationHeaderValue(auth) : null!;
    }
}
