using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Windows.Input;
using ConsentService.StandIn;
using DryIoc;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink.Parameter;
using Syrora.OneApp.Lib.UI.Core.AppThemes;
using Syrora.OneApp.Module.Authentication.Core;
using Syrora.OneApp.Module.Authentication.Core.Consents;
using Syrora.OneApp.Module.Authentication.Core.Flows.MarketingConsent.ViewModels;
using Syrora.OneApp.Module.Authentication.Core.Flows.MyProfile.ViewModels;
using Syrora.OneApp.Module.Authentication.Core.Flows.DeleteAccount.ViewModels;
using Syrora.OneApp.Module.Authentication.Core.Flows.Shared.ViewModels;
using Syrora.OneApp.Module.Authentication.Core.Flows.SignUp.ViewModels;
using Syrora.OneApp.Module.Contracts.Authentication;

namespace OneApp.Modules.Tests;

public sealed partial class AccountJobTests
{
    [Fact]
    public async Task UserSignsInFromTheProfileAndSignsOutAgain()
    {
        using var host = new AppHost();
        var signIn = Compose(host);

        await host.Resolve<IMyProfileFacade>().Start();
        await Run(Assert.IsType<MyProfileViewModel>(host.CurrentViewModel).SignInCommand);
        var signedIn = Assert.IsType<MyProfileSignedInViewModel>(host.CurrentViewModel);
        // Read before signing out, so the asserts compare the state before and after the sign-out
        // command.
        var wasSignedIn = await signIn.IsUserLoggedInAsync();
        await Run(signedIn.SignOutCommand);

        Assert.True(wasSignedIn);
        Assert.False(await signIn.IsUserLoggedInAsync());
        Assert.IsType<MyProfileViewModel>(host.CurrentViewModel);
    }

    [Fact]
    public async Task ProfileLinkOpensTheProfile()
    {
        using var host = new AppHost();
        Compose(host);
        // The mobile-device library is composed on top of the account composition here, in the
        // same container the link launcher is resolved from.
        Syrora.OneApp.Lib.MobileDevice.MobileDeviceComposition.Configure(host.Container);

        // The link the Android activity declares, as the phone hands it to the app while it runs.
        await host.Resolve<IDeepLinkActionLauncher>().LaunchActionAsync(
            UrlDeepLinkParameters.TryCreate(DeepLinkExecutionType.HotRun, "https://test-link.account.example/BelmerexApp/android/profile")!);

        Assert.IsType<MyProfileViewModel>(host.CurrentViewModel);
    }

    [Fact]
    public async Task ThemeChosenOnTheProfileIsSetInTheThemeController()
    {
        using var host = new AppHost();
        Compose(host);
        await host.Resolve<IMyProfileFacade>().Start();
        var profile = Assert.IsType<MyProfileViewModel>(host.CurrentViewModel);

        // The theme selector's choice, as its two-way binding writes it back.
        AppHost.OnMainThread(() => profile.SelectedTheme = ThemeChoice.Dark);

        Assert.True(profile.IsThemeSelectionSupported);
        // FirstAsync awaits the first value the controller's observable yields, so the assert
        // holds only if that value already reflects the write above.
        Assert.Equal(ThemeChoice.Dark, await host.Resolve<IThemeSelectionController>().SelectedThemeObservable.FirstAsync());
    }

    [Fact]
    public async Task UserCreatesAnAccountFromTheEmailStepAndSignsInWithIt()
    {
        using var host = new AppHost();
        var signIn = Compose(host);
        // Completed by the sign-up callback. TrySetResult tolerates the callback running more than
        // once.
        var closed = new TaskCompletionSource();

        await host.Resolve<ISignUpFacade>().Start(new SignUpCallback(() => { closed.TrySetResult(); return Task.CompletedTask; }));
        var createAccount = Assert.IsType<CreateAccountViewModel>(host.CurrentViewModel);
        // Typed into the page on the main thread, as the user does (the page's entry is bound to the value).
        AppHost.OnMainThread(() => createAccount.Email.Value = " new.user@example.invalid ");
        // The account is expected under the trimmed address (see the final assert), so the
        // surrounding spaces check that the flow trims the input.
        await Run(createAccount.ContinueCommand);
        var checkEmail = Assert.IsType<CheckEmailViewModel>(host.CurrentViewModel);
        // WaitAsync throws after 5 seconds if the callback never ran, which fails the test instead
        // of hanging it.
        await closed.Task.WaitAsync(TimeSpan.FromSeconds(5));
        await Run(checkEmail.CompleteCommand);
        // The profile is started again to sign in with the account just created.
        await host.Resolve<IMyProfileFacade>().Start();
        await Run(Assert.IsType<MyProfileViewModel>(host.CurrentViewModel).SignInCommand);

        Assert.IsType<MyProfileSignedInViewModel>(host.CurrentViewModel);
        Assert.Equal("new.user@example.invalid", (await signIn.GetLoggedUserAsync()).Email);
    }

    [Fact]
    public async Task SignedInUserDeletesTheAccountFromTheProfile()
    {
        using var host = new AppHost();
        var signIn = Compose(host);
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
        // Nullable so that Assert.True fails if the first phone never reached its read.
        bool? granted = null;
        // The first phone is disposed before the second is built, while the consent server
        // outlives both.
        using (var phone = ConsentHost(consentService))
        {
            await Run(Assert.IsType<MyProfileViewModel>(phone.CurrentViewModel).SignInCommand);
            // Once signed in, the app asks the consent service and shows the marketing consent step (042's page) over the profile.
            for (var wait = 0; wait < 100 && phone.CurrentViewModel is not MarketingConsentViewModel; wait++)
                await Task.Delay(50);
            var consentPage = Assert.IsType<MarketingConsentViewModel>(phone.CurrentViewModel);
            AppHost.OnMainThread(() => consentPage.FirstName.Value = "Ann");
            await Run(consentPage.GrantCommand);
            // Cast to the concrete toggle to reach IsGrantedAsync and StartWithdrawFlowAsync; this
            // throws InvalidCastException if another trigger type is registered.
            var toggle = (MarketingConsentToggle)phone.Resolve<IMarketingConsentTrigger>();
            granted = await toggle.IsGrantedAsync();
            Assert.IsType<MyProfileSignedInViewModel>(phone.CurrentViewModel);
            // Withdrawn only after the granted state was read, so granted is expected true and the
            // later read false.
            await toggle.StartWithdrawFlowAsync();
        }

        using var otherPhone = ConsentHost(consentService);
        await Run(Assert.IsType<MyProfileViewModel>(otherPhone.CurrentViewModel).SignInCommand);
        // Read on a fresh host with its own storage, so the value must come from the shared
        // consent service.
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
        // Set after the AppHost constructor has loaded the settings and before Compose and
        // StartServices, which run below.
        Mobile.BuildTools.Configuration.ConfigurationManager.Current.AppSettings["FeatureToggle_IsMarketingConsentEnabled"] = "true";
        host.Cloud.SetCapability("Consent", $"{{\"consentServiceUrl\":\"{consentService.Url}\"}}");
        Compose(host);
        host.StartServices();
        // Blocks until the profile has started, so the host is returned already showing the
        // signed-out profile.
        host.Resolve<IMyProfileFacade>().Start().GetAwaiter().GetResult();
        return host;
    }

    /// <summary>041's composition as the app joins it, with the sign-in stand-in in place of 038's (as the example host).</summary>
    private static PhoneSignInStandIn.PhoneSignIn Compose(AppHost host)
    {
        Syrora.OneApp.Lib.LogPoints.Composition.LogPointsComposition.Configure(host.Container);
        // The account module as the app composes it (042 with its core 041): its pages and page actions on the app's navigation.
        Syrora.OneApp.Module.Authentication.UI.AuthenticationComposition.Configure(host.Container);
        // The phone's Bluetooth (the alert bar's interactions), a device stand-in, with the app's tracker of its state (030).
        PhoneBluetoothStandIn.PhoneBluetooth.Install(host.Container);
        host.Container.Register<Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.IBluetoothStateTracker, Syrora.OneApp.Lib.MobileDevice.Shared.Bluetooth.BluetoothStateTracker>(Reuse.Singleton);
        // Installed last; its return value is what the tests use to inspect accounts and login
        // state.
        return PhoneSignInStandIn.PhoneSignIn.Install(host.Container);
    }

    /// <summary>
    /// Only ReactiveCommand&lt;Unit, Unit&gt; commands are accepted; any other ICommand throws
    /// InvalidCastException. Execute returns an observable that runs the command when subscribed,
    /// and ToTask subscribes to it, so the task ends when the command completes and faults if the
    /// command errors.
    /// </summary>
    private static Task Run(ICommand command) =>
        ((ReactiveUI.ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit>)command).Execute().ToTask();
}
