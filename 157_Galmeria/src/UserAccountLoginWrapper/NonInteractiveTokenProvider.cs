/*
 * Gets tokens by logging in with a fixed login and password. It caches the access token, its
 * expiry and the refresh token from the last login result. Later calls reuse the cached token and
 * refresh only when the expiry has passed and a refresh token exists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Galmeria.RemoteAssistance.IdentityClientInterface;

namespace Galmeria.UserAccountLoginWrapper;

internal class NonInteractiveTokenProvider : ITokenProvider
{
    /// <summary>
    /// Unix epoch in UTC, the base for expires_on values given in seconds.
    /// </summary>
    private static readonly DateTime EpochOrigin = new(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc);
    private readonly IB2CHelper b2cHelper;
    private readonly string login;
    private readonly string password;
    private DateTime? expiresOn;
    private string refreshToken;

    private Token token;

    public NonInteractiveTokenProvider(IB2CHelper b2cHelper, string login, string password)
    {
        this.b2cHelper = b2cHelper ?? throw new ArgumentNullException(nameof(b2cHelper));
        this.login = login ?? throw new ArgumentNullException(nameof(login));
        this.password = password ?? throw new ArgumentNullException(nameof(password));
    }

    public async Task<Token> GetToken(Policy policy, bool doNotShowUI,
        IDictionary<string, string> parameters)
    {
        // The first call, or any call after a result without an access token, logs in with the
        // credentials.
        if (token == null)
        {
            IDictionary<string, object> result = await b2cHelper.Login(login, password).ConfigureAwait(false);
            UpdateDataFromResult(result);
        }
        else if (expiresOn != null)
        {
            // If no expiry was recorded, the cached token is returned as it is and never
            // refreshed.
            if (DateTime.UtcNow > expiresOn && refreshToken != null)
            {
                IDictionary<string, object> result = await b2cHelper.Login(refreshToken).ConfigureAwait(false);
                UpdateDataFromResult(result);
            }
        }

        return token;
    }

    /// <summary>
    /// Completes at once without changing the cached token or expiry.
    /// </summary>
    public Task Logout()
    {
        return Task.CompletedTask;
    }

    private static DateTime ConvertFromUnixTimestamp(int timestamp)
    {
        // For example, a timestamp of 60 gives 00:01:00 UTC on the epoch day.
        return EpochOrigin.AddSeconds(timestamp);
    }

    private void UpdateDataFromResult(IDictionary<string, object> result)
    {
        // Each field is overwritten from this result, so a key missing here clears the earlier
        // value.
        this.token = result.ContainsKey("access_token")
            ? new Token((string)result["access_token"])
            : null;

        // int.Parse limits expires_on to the Int32 range; a non-numeric or larger value throws.
        expiresOn = result.ContainsKey("expires_on")
            ? ConvertFromUnixTimestamp(int.Parse((string)result["expires_on"], CultureInfo.InvariantCulture))
            : (DateTime?)null;
        refreshToken = result.ContainsKey("refresh_token") ? (string)result["refresh_token"] : null;
    }
}
