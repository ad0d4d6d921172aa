// Stand-in for the app's sign-in on the phone (MSAL's sign-in web view and the B2C identity service; MSAL's net10.0 build cannot reach them here).
using System.Reactive.Subjects;
using DryIoc;
using Syrora.OneApp.Lib.User.Contracts.Authentication;
using Syrora.OneApp.Lib.User.Contracts.Authentication.Token;

namespace PhoneSignInStandIn;

/// <summary>
/// The sign-in service as the phone's user meets it: accounts are created (the invitation accepted at once) and deleted;
/// the user signs in to the newest account and out. Its access token is an unsigned JWT with the user's claims.
/// </summary>
public sealed class PhoneSignIn : IAuthenticationManager, ITokenProvider
{
    private readonly Subject<bool> _userChange = new();
    private LoggedUser? _user;

    public PhoneSignIn(params string[] accounts) => Accounts = accounts.Length > 0 ? new(accounts) : new() { "user@example.invalid" };

    /// <summary>Takes the place of 038's sign-in manager and token provider, which need MSAL's sign-in.</summary>
    public static PhoneSignIn Install(IRegistrator registrator, params string[] accounts)
    {
        var signIn = new PhoneSignIn(accounts) { _passwordReset = PasswordResetOf(registrator) };
        registrator.RegisterInstance<IAuthenticationManager>(signIn, IfAlreadyRegistered.Replace);
        registrator.RegisterInstance<ITokenProvider>(signIn, IfAlreadyRegistered.Replace);
        return signIn;
    }

    /// <summary>
    /// The password reset as 038's manager sends it: through 038's account service provider (internal to 038; it needs
    /// no MSAL), resolved from the app's container; null where the registrator resolves nothing.
    /// </summary>
    private static Func<string, Task<AccountFlowResult>>? PasswordResetOf(IRegistrator registrator)
    {
        var provider = Type.GetType("Syrora.OneApp.Lib.User.Authentication.OneCustomer.IOneCustomerServiceProvider, Syrora.OneApp.Lib.User");
        if (registrator is not IResolver resolver || provider == null)
            return null;
        var send = provider.GetMethod("SendUserPasswordResetAsync")!;
        return mail => (Task<AccountFlowResult>)send.Invoke(resolver.Resolve(provider), [mail, null, null, null])!;
    }

    private Func<string, Task<AccountFlowResult>>? _passwordReset;

    public List<string> Accounts { get; }

    public IObservable<bool> UserChangeObservable => _userChange;

    public Task<AuthToken> SignInAsync(Dictionary<string, string> parameters = null)
    {
        if (Accounts.Count == 0)
            return Task.FromResult<AuthToken>(null!);
        _user = new LoggedUser(Accounts[^1], "User", "GB");
        _userChange.OnNext(true);
        return Task.FromResult(Token());
    }

    public Task SignOutAsync()
    {
        _user = null;
        _userChange.OnNext(true);
        return Task.CompletedTask;
    }

    public Task<LoggedUser> GetLoggedUserAsync() => Task.FromResult(_user!);

    public Task<bool> IsUserLoggedInAsync() => Task.FromResult(_user != null);

    public Task<AuthToken> GetTokenAsync() => Task.FromResult(_user == null ? null! : Token());

    public Task<UserIdentity> GetUserIdentityAsync() => Task.FromResult(_user == null ? null! : new UserIdentity(_user.Email, "stand-in"));

    public Task<string> GetOidAsync() => Task.FromResult(_user?.Email!);

    public System.Net.Http.Headers.AuthenticationHeaderValue CreateAuthenticationHeaderValue(AuthToken authToken) => new("Bearer", authToken.Value);

    public LoggedUser GetLoggedUserDetails(AuthToken authToken) => _user!;

    public Task RefreshAccessTokenSilently() => Task.CompletedTask;

    /// <summary>The service's access token: an unsigned JWT with the user's claims.</summary>
    private AuthToken Token()
    {
        static string Part(string json) => Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(json)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        return new AuthToken(Part("{\"alg\":\"none\",\"typ\":\"JWT\"}") + "." +
            Part($"{{\"emails\":\"{_user!.Email}\",\"name\":\"{_user.Name}\",\"extension_user_country\":\"{_user.Country}\",\"oid\":\"stand-in\"}}") + ".");
    }

    public Task<AccountFlowResult> SignUpAsync(string mailAddress)
    {
        if (Accounts.Contains(mailAddress))
            return Task.FromResult(AccountFlowResult.UserAlreadyExists);
        Accounts.Add(mailAddress);
        return Task.FromResult(AccountFlowResult.Success);
    }

    public Task<AuthToken> SignUpAsync(SocialMediaType socialMediaType) => Task.FromResult<AuthToken>(null!);

    public Task<AccountFlowResult> ResetPasswordAsync(string mailAddress) =>
        _passwordReset?.Invoke(mailAddress) ?? Task.FromResult(AccountFlowResult.Failure);

    /// <summary>As the service: the signed-in account is deleted and the user signed out.</summary>
    public async Task<AccountFlowResult> DeleteAccountAsync()
    {
        if (_user == null)
            return AccountFlowResult.Failure;
        Accounts.Remove(_user.Email);
        await SignOutAsync();
        return AccountFlowResult.Success;
    }
}
