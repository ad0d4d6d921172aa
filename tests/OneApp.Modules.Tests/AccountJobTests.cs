using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Windows.Input;
using ConsentService.StandIn;
using DryIoc;
using Syrora.OneApp.Lib.User.Contracts.Authentication;
using Syrora.OneApp.Lib.User.Contracts.Authentication.Token;
using Syrora.OneApp.Module.Authentication.Core;
using Syrora.OneApp.Module.Authentication.Core.Consents;
using Syrora.OneApp.Module.Authentication.Core.Flows.MarketingConsent.ViewModels;
using Syrora.OneApp.Module.Authentication.Core.Flows.MyProfile.ViewModels;
using Syrora.OneApp.Module.Authentication.Core.Flows.DeleteAccount.ViewModels;
using Syrora.OneApp.Module.Authentication.Core.Flows.Shared.ViewModels;
using Syrora.OneApp.Module.Authentication.Core.Flows.SignUp.ViewModels;
using Syrora.OneApp.Module.Contracts.Authentication;

namespace OneApp.Modules.Tests;

public sealed class AccountJobTests
{
    [Fact]
    public async Task UserSignsInFromTheProfileAndSignsOutAgain()
    {
        using var host = new AppHost();
        var signIn = new SignInService();
        Compose(host, signIn);

        await host.Resolve<IMyProfileFacade>().Start();
        await Run(Assert.IsType<MyProfileViewModel>(host.CurrentViewModel).SignInCommand);
        var signedIn = Assert.IsType<MyProfileSignedInViewModel>(host.CurrentViewModel);
        var wasSignedIn = await signIn.IsUserLoggedInAsync();
        await Run(signedIn.SignOutCommand);

        Assert.True(wasSignedIn);
        Assert.False(await signIn.IsUserLoggedInAsync());
        Assert.IsType<MyProfileViewModel>(host.CurrentViewModel);
    }

    [Fact]
    public async Task UserCreatesAnAccountFromTheEmailStepAndSignsInWithIt()
    {
        using var host = new AppHost();
        var signIn = new SignInService();
        Compose(host, signIn);
        var closed = new TaskCompletionSource();

        await host.Resolve<ISignUpFacade>().Start(new SignUpCallback(() => { closed.TrySetResult(); return Task.CompletedTask; }));
        var createAccount = Assert.IsType<CreateAccountViewModel>(host.CurrentViewModel);
        // Typed into the page on the main thread, as the user does (the page's entry is bound to the value).
        AppHost.OnMainThread(() => createAccount.Email.Value = " new.user@example.invalid ");
        await Run(createAccount.ContinueCommand);
        var checkEmail = Assert.IsType<CheckEmailViewModel>(host.CurrentViewModel);
        await closed.Task.WaitAsync(TimeSpan.FromSeconds(5));
        await Run(checkEmail.CompleteCommand);
        await host.Resolve<IMyProfileFacade>().Start();
        await Run(Assert.IsType<MyProfileViewModel>(host.CurrentViewModel).SignInCommand);

        Assert.IsType<MyProfileSignedInViewModel>(host.CurrentViewModel);
        Assert.Equal("new.user@example.invalid", (await signIn.GetLoggedUserAsync()).Email);
    }

    [Fact]
    public async Task SignedInUserDeletesTheAccountFromTheProfile()
    {
        using var host = new AppHost();
        var signIn = new SignInService();
        Compose(host, signIn);
        await host.Resolve<IMyProfileFacade>().Start();
        await Run(Assert.IsType<MyProfileViewModel>(host.CurrentViewModel).SignInCommand);

        await Run(Assert.IsType<MyProfileSignedInViewModel>(host.CurrentViewModel).DeleteAccountCommand);
        await Run(Assert.IsType<DeleteAccountConfirmViewModel>(host.CurrentViewModel).ConfirmCommand);
        await Run(Assert.IsType<DeleteAccountSuccessViewModel>(host.CurrentViewModel).GoBackCommand);

        Assert.Empty(signIn.Accounts);
        Assert.False(await signIn.IsUserLoggedInAsync());
        Assert.IsType<MyProfileViewModel>(host.CurrentViewModel);
    }

    [Fact]
    public async Task MarketingConsentGrantedAtSignInAndWithdrawnIsKeptForTheUser()
    {
        using var consentService = new ConsentServer(System.Net.IPAddress.Loopback);
        bool? granted = null;
        using (var phone = ConsentHost(consentService))
        {
            await Run(Assert.IsType<MyProfileViewModel>(phone.CurrentViewModel).SignInCommand);
            // Once signed in, the app asks the consent service and shows the marketing consent step (042's page) over the profile.
            for (var wait = 0; wait < 100 && phone.CurrentViewModel is not MarketingConsentViewModel; wait++)
                await Task.Delay(50);
            var consentPage = Assert.IsType<MarketingConsentViewModel>(phone.CurrentViewModel);
            AppHost.OnMainThread(() => consentPage.FirstName.Value = "Ann");
            await Run(consentPage.GrantCommand);
            var toggle = (MarketingConsentToggle)phone.Resolve<IMarketingConsentTrigger>();
            granted = await toggle.IsGrantedAsync();
            Assert.IsType<MyProfileSignedInViewModel>(phone.CurrentViewModel);
            await toggle.StartWithdrawFlowAsync();
        }

        using var otherPhone = ConsentHost(consentService);
        await Run(Assert.IsType<MyProfileViewModel>(otherPhone.CurrentViewModel).SignInCommand);
        var kept = await ((MarketingConsentToggle)otherPhone.Resolve<IMarketingConsentTrigger>()).IsGrantedAsync();

        Assert.True(granted);
        Assert.False(kept);
        Assert.IsType<MyProfileSignedInViewModel>(otherPhone.CurrentViewModel);
    }

    /// <summary>A phone with the marketing consent on, the consent service stand-in as the Consent capability's
    /// service, at the signed-out profile.</summary>
    private static AppHost ConsentHost(ConsentServer consentService)
    {
        var host = new AppHost();
        Mobile.BuildTools.Configuration.ConfigurationManager.Current.AppSettings["FeatureToggle_IsMarketingConsentEnabled"] = "true";
        host.Cloud.SetCapability("Consent", $"{{\"consentServiceUrl\":\"{consentService.Url}\"}}");
        Compose(host, new SignInService());
        host.StartServices();
        host.Resolve<IMyProfileFacade>().Start().GetAwaiter().GetResult();
        return host;
    }

    /// <summary>041's composition as the app joins it, with the sign-in stand-in.</summary>
    private static void Compose(AppHost host, SignInService signIn)
    {
        Syrora.OneApp.Lib.LogPoints.Composition.LogPointsComposition.Configure(host.Container);
        // The account module as the app composes it (042 with its core 041): its pages and page actions on the app's navigation.
        Syrora.OneApp.Module.Authentication.UI.AuthenticationComposition.Configure(host.Container);
        host.Container.RegisterInstance<IAuthenticationManager>(signIn, IfAlreadyRegistered.Replace);
        host.Container.RegisterInstance<ITokenProvider>(signIn, IfAlreadyRegistered.Replace);
        // The phone's Bluetooth (the alert bar's interactions), a device stand-in.
        PhoneBluetoothStandIn.PhoneBluetooth.Install(host.Container);
    }

    private static Task Run(ICommand command) =>
        ((ReactiveUI.ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit>)command).Execute().ToTask();

    /// <summary>Plain stand-in for the sign-in service (B2C, not reachable here): accounts are created (the invitation
    /// accepted at once) and deleted; the user signs in to the newest account and out.</summary>
    private sealed class SignInService : IAuthenticationManager, ITokenProvider
    {
        private readonly Subject<bool> _userChange = new();
        private LoggedUser? _user;

        public List<string> Accounts { get; } = new() { "user@example.invalid" };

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
        public Task<AccountFlowResult> ResetPasswordAsync(string mailAddress) => Task.FromResult(AccountFlowResult.Failure);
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
}
