using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Windows.Input;
using DryIoc;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.User.Contracts.Authentication;
using Syrora.OneApp.Lib.User.Contracts.Authentication.Token;
using Syrora.OneApp.Module.Authentication.Core;
using Syrora.OneApp.Module.Authentication.Core.Flows.MyProfile.ViewModels;
using Syrora.OneApp.Module.Authentication.Core.Flows.Shared.Navigation;
using Syrora.OneApp.Module.Authentication.Core.Flows.SignOut.Navigation;
using Syrora.OneApp.Module.Contracts.Authentication;

namespace OneApp.Modules.Tests;

public sealed class AccountJobTests
{
    [Fact]
    public async Task UserSignsInFromTheProfileAndSignsOutAgain()
    {
        using var host = new AppHost();
        var signIn = new SignInService();
        Syrora.OneApp.Lib.UI.Core.UICoreComposition.Configure(host.Container);
        Syrora.OneApp.Lib.LogPoints.Composition.LogPointsComposition.Configure(host.Container);
        AuthenticationCoreComposition.Configure(host.Container);
        host.Container.RegisterInstance<Syrora.OneApp.Lib.MobileDevice.Contracts.IDeviceInfo>(new PhoneDeviceInfo());
        host.Container.RegisterInstance<IAuthenticationManager>(signIn, IfAlreadyRegistered.Replace);
        host.Container.RegisterInstance<ITokenProvider>(signIn, IfAlreadyRegistered.Replace);
        host.Container.RegisterInstance<IGoBackToMyProfilePageNavigationAction>(new BackToProfile(host.Navigation));
        host.Container.RegisterInstance<IReplaceMyProfileSignedInPageWithMyProfilePageNavigationAction>(new BackToProfile(host.Navigation));
        foreach (var service in NotRunningHere)
            host.Container.RegisterInstance(service, AbsentService.Create(service));

        await host.Resolve<IMyProfileFacade>().Start();
        await Run(Assert.IsType<MyProfileViewModel>(host.Navigation.Current).SignInCommand);
        var signedIn = Assert.IsType<MyProfileSignedInViewModel>(host.Navigation.Current);
        var wasSignedIn = await signIn.IsUserLoggedInAsync();
        await Run(signedIn.SignOutCommand);

        Assert.True(wasSignedIn);
        Assert.False(await signIn.IsUserLoggedInAsync());
        Assert.IsType<MyProfileViewModel>(host.Navigation.Current);
    }

    /// <summary>Services of parts that do not run here: the Android platform (the alert bar's interactions).</summary>
    private static readonly Type[] NotRunningHere =
    {
        typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Services.ITurnOnBluetoothService),
        typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Permission.IBluetoothPermissionSource),
        typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.DeviceSettings.IDeviceSettingsLauncher),
        typeof(Syrora.OneApp.Lib.MobileDevice.Shared.Bluetooth.IBluetoothAdapter),
    };

    private static Task Run(ICommand command) =>
        ((ReactiveUI.ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit>)command).Execute().ToTask();

    /// <summary>As the app's page action: back to the signed-out profile page.</summary>
    private sealed class BackToProfile(ViewModelNavigation navigation)
        : IGoBackToMyProfilePageNavigationAction, IReplaceMyProfileSignedInPageWithMyProfilePageNavigationAction
    {
        public Task ExecuteAsync(NavigationTag tag, bool animated = true) => navigation.GoBackToAsync<MyProfileViewModel>(tag);
    }

    /// <summary>Plain stand-in for the sign-in service (B2C, not reachable here): the user signs in and out.</summary>
    private sealed class SignInService : IAuthenticationManager, ITokenProvider
    {
        private readonly Subject<bool> _userChange = new();
        private LoggedUser? _user;

        public IObservable<bool> UserChangeObservable => _userChange;

        public Task<AuthToken> SignInAsync(Dictionary<string, string> parameters = null)
        {
            _user = new LoggedUser("user@example.invalid", "User", "GB");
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

        public Task<AccountFlowResult> SignUpAsync(string mailAddress) => Task.FromResult(AccountFlowResult.Failure);
        public Task<AuthToken> SignUpAsync(SocialMediaType socialMediaType) => Task.FromResult<AuthToken>(null!);
        public Task<AccountFlowResult> ResetPasswordAsync(string mailAddress) => Task.FromResult(AccountFlowResult.Failure);
        public Task<AccountFlowResult> DeleteAccountAsync() => Task.FromResult(AccountFlowResult.Failure);
    }
}
