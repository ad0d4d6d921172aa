namespace Syrora.OneApp.Lib.User.Contracts.Authentication;

/// <summary>
/// Signs the user in, up and out against the identity provider.
/// </summary>
public interface IAuthenticationManager
{
    /// <summary>Ticks when the signed-in user changes (true: signed in).</summary>
    IObservable<bool> UserChangeObservable { get; }

    /// <returns>The token, or null when the user cancelled.</returns>
    Task<Token.AuthToken> SignInAsync(Dictionary<string, string> parameters = null);

    Task<AccountFlowResult> SignUpAsync(string mailAddress);

    Task<Token.AuthToken> SignUpAsync(SocialMediaType socialMediaType);

    Task SignOutAsync();

    Task<LoggedUser> GetLoggedUserAsync();

    Task<AccountFlowResult> ResetPasswordAsync(string mailAddress);

    Task<AccountFlowResult> DeleteAccountAsync();
}

/// <summary>
/// The outcome of an account operation against the account service.
/// </summary>
public enum AccountFlowResult
{
    Success,
    Successful = Success,
    Failure,
    Failed = Failure,
    InvalidEmail,
    UserAlreadyExists,
    UserNotExistsInTenant
}

public enum SocialMediaType
{
    None,
    Apple,
    Facebook,
    Google
}

/// <summary>
/// The signed-in user as the token's claims describe them.
/// </summary>
public sealed record LoggedUser(string Email, string Name, string Country);

/// <summary>
/// Who the user is at which identity provider.
/// </summary>
public sealed record UserIdentity(string Identity, string IdentityProvider);

/// <summary>
/// An authentication operation failed; <see cref="ErrorCode"/> is the identity client's error code.
/// </summary>
public sealed class OperationFailedException : System.Exception
{
    public OperationFailedException(string message, string errorCode)
        : base(message)
    {
        ErrorCode = errorCode;
    }

    public string ErrorCode { get; }
}
