namespace Syrora.MpConfig.Core;

/// <summary>
/// Provides the authorization token that is to be used when authenticating against PCS API.
/// </summary>
public interface IAuthTokenProvider
{
    /// <summary>
    /// Returns the token used when authenticating against the PCS API.
    /// </summary>
    string GetAuthToken();
}
