/*
 * Starts the My Profile section and routes users between its signed-in and signed-out pages and
 * the create-account, delete-account, data-location and sign-in flows. Each GoTo method splits a
 * flow's observable into a started part and a result part. It returns a task for the started part
 * and subscribes a private handler to the result part, which then navigates or starts another
 * flow. All navigation carries one shared tag, so FinishFlow can remove every page this facade
 * pushed. Start should be called first, because it reports the module change before the first page
 * is chosen.
 */
namespace Syrora.OneApp.Module.Authentication.Core.Flows.MyProfile;

using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.LogPoints.Contracts.Enums;
using Syrora.OneApp.Lib.LogPoints.Contracts.ModuleIdentification;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.User.Contracts.Authentication.Token;
using Syrora.OneApp.Module.Authentication.Core.Consents;
using Syrora.OneApp.Module.Authentication.Core.Flows.DataLocation.Navigation;
using Syrora.OneApp.Module.Authentication.Core.Flows.DeleteAccount.Navigation;
using Syrora.OneApp.Module.Authentication.Core.Flows.MyProfile.Navigation;
using Syrora.OneApp.Module.Authentication.Core.Flows.MyProfile.ViewModels;
using Syrora.OneApp.Module.Authentication.Core.Flows.Shared.Navigation;
using Syrora.OneApp.Module.Authentication.Core.Flows.SignIn.Models;
using Syrora.OneApp.Module.Authentication.Core.Flows.SignIn.Navigation;
using Syrora.OneApp.Module.Authentication.Core.Flows.SignOut.Navigation;
using Syrora.OneApp.Module.Authentication.Core.Flows.SignUp.Models;
using Syrora.OneApp.Module.Authentication.Core.Flows.SignUp.Navigation;
using Syrora.OneApp.Module.Authentication.Core.Models;
using Syrora.OneApp.Module.Contracts.Authentication;
// using Syrora.OneApp.Module.Contracts.ReusableBlocks.Navigation;
using Syrora.OneApp.Module.Contracts.ReusableBlocks.Popups;
using global::Syrora.OneApp.Lib.User.Contracts.DataLocation;
using global::Syrora.OneApp.Module.Authentication.Core.Flows.SignIn.Models;
using global::Syrora.OneApp.Module.Authentication.Core.Flows.SignUp.Models;
using global::Syrora.OneApp.Module.Authentication.Core.Models;
using ReactiveUI;

/// <summary>
/// Is the entry point for the Authentication and is responsible for navigation.
/// </summary>
public sealed class MyProfileFacade(
    INavigationService navigationService,
    ICreateAccountFlow createAccountFlow,
    IDeleteAccountFlow deleteAccountFlow,
    IDataLocationFlow dataLocationFlow,
    ISignInFlow signInFlow,
    ITokenProvider tokenProvider,
    IReplaceMyProfileSignedInPageWithMyProfilePageNavigationAction replaceMyProfileSignedInPageWithMyProfilePageNavigationAction,
    IGoBackToMyProfilePageNavigationAction goBackToMyProfilePageNavigationAction,
    IModuleIdentifyChangeNotifier moduleIdentifyChangeNotifier,
    IPopupFacade popups,
    IMarketingConsentTrigger marketingConsentTrigger) : IMyProfileFacade, IMyProfileFlow
{
    /// <summary>
    /// Key passed to the module change notifier, taken from the enum name of
    /// GodzillaModulesKey.MyProfile.
    /// </summary>
    private readonly string _featureKey = GodzillaModulesKey.MyProfile.ToString();

    /// <summary>
    /// Every page pushed or replaced here uses this tag, which is what lets RemovePagesAsync clear
    /// them together.
    /// </summary>
    private readonly NavigationTag _tag = new("MyProfileFacade");

    public Task Start()
    {
        // A new GUID is generated on every Start, so each entry into My Profile is reported with
        // its own identifier.
        moduleIdentifyChangeNotifier.NotifyModuleIdentifyChange(_featureKey, Guid.NewGuid().ToString());
        return StartFlow();
    }

    public async Task StartFlow()
    {
        // The login state is read once per call, so the page shown matches the token state at that
        // moment.
        var isUserLoggedIn = await tokenProvider.IsUserLoggedInAsync();
        if (isUserLoggedIn)
        {
            await navigationService.NavigateToAsync<MyProfileSignedInViewModel>(_tag);
        }
        else
        {
            await navigationService.NavigateToAsync<MyProfileViewModel>(_tag);
        }
    }

    public Task FinishFlow()
    {
        // Removes the pages navigated to under the shared tag, ending the section.
        return navigationService.RemovePagesAsync(_tag);
    }

    public Task GoToCreateAccountFlow()
    {
        // The awaited task covers only the flow's start; the outcome is handled later by the
        // subscription below.
        var (started, result) = createAccountFlow
            .Start(new CreateAccountNavigationParameter(email: string.Empty, type: Flows.Shared.Models.CheckEmailType.Activation))
            .Split();

        // A create-account result is passed to NavigateIfUserCreatedAccountWithSocialMedia once
        // the flow emits it.
        result
            .DoAsync(NavigateIfUserCreatedAccountWithSocialMedia)
            .Subscribe();

        return started.ToTask();
    }

    public Task GoToDeleteAccountFlow()
    {
        var (started, result) = deleteAccountFlow
            .Start()
            .Split();

        // On a true result the user is sent back to the signed-out profile page.
        result
            .DoAsync(SignOutIfUserDeletedAccount)
            .Subscribe();

        return started.ToTask();
    }

    public Task GoToDataLocationFlow(CountryEntity? predictedCountry = null)
    {
        // The data-location flow is started inside the callback given to RunIfInternetAvailable,
        // and the task from that call is returned.
        return popups.NoInternet.RunIfInternetAvailable(() =>
        {
            var (started, result) = dataLocationFlow
                .Start(predictedCountry)
                .Split();

            result
                .DoAsync(NavigateIfUserClickedSignInAgain)
                .Subscribe();

            return started.ToTask();
        });
    }

    public Task GoToSignedIn()
    {
        var (started, result) = signInFlow
            .Start()
            .Split();

        // The sign-in outcome goes to HandleSignInResult, which picks the next step by result
        // type.
        result
            .DoAsync(HandleSignInResult)
            .Subscribe();

        return started.ToTask();
    }

    public Task GoToSignedOut()
    {
        // The true argument is passed with the shared tag to the action that returns to the
        // signed-out My Profile page.
        return goBackToMyProfilePageNavigationAction.ExecuteAsync(_tag, true);
    }

    private async Task HandleSignInResult(SignInResult signInResult)
    {
        switch (signInResult)
        {
            case UserLoggedIn userLoggedIn:
                await HandleUserLoggedInResult(userLoggedIn.PredictedCountry);
                break;

            // A password reset reopens the create-account flow with an empty email and the Reset
            // check type.
            case ResetPasswordRequested:
                await createAccountFlow
                    .Start(new CreateAccountNavigationParameter(
                        email: string.Empty,
                        type: Flows.Shared.Models.CheckEmailType.Reset));
                break;

            case B2CServiceUnavailable:
                // The popup is scheduled on ReactiveUI's main-thread scheduler instead of being
                // awaited, so this handler returns without waiting for it.
                RxApp.MainThreadScheduler.Schedule(() => popups.ServiceNotAvailable.Start());
                break;

            case SomethingWentWrong:
                await popups.SomethingWentWrong.Start();
                break;

            // Any other result type leaves navigation unchanged.
            default:
                break;
        }
    }

    private async Task HandleUserLoggedInResult(CountryEntity? predictedCountry)
    {
        // A predicted country sends the user through the data-location flow first. For example, a
        // sign-in result with a country skips the signed-in page here, and the marketing consent
        // trigger does not run.
        if (predictedCountry is not null)
        {
            await GoToDataLocationFlow(predictedCountry);
        }
        else
        {
            await navigationService.NavigateToAsync<MyProfileSignedInViewModel>(_tag);

            // Runs only after the signed-in page has been navigated to.
            await marketingConsentTrigger.TryExecuteTriggerAsync();
        }
    }

    private async Task NavigateIfUserClickedSignInAgain(ChangeDataLocationResult changeDataLocationResult)
    {
        switch (changeDataLocationResult)
        {
            // Both choices first swap the signed-in page back to the signed-out profile page; this
            // choice then starts sign-in again from there.
            case ChangeDataLocationResult.SignInAfterChangeDataLocation:
                await navigationService.ExecuteActionAsync(replaceMyProfileSignedInPageWithMyProfilePageNavigationAction, _tag);
                await GoToSignedIn();
                break;

            case ChangeDataLocationResult.DontSignIn:
                await navigationService.ExecuteActionAsync(replaceMyProfileSignedInPageWithMyProfilePageNavigationAction, _tag);
                break;
        }
    }

    private async Task SignOutIfUserDeletedAccount(bool isAccountDeleted)
    {
        if (isAccountDeleted)
        {
            await GoToSignedOut();
        }
    }

    private Task NavigateIfUserCreatedAccountWithSocialMedia(CreateAccountFlowResult createAccountFlowResult)
    {
        // Only a social-media sign-up leads on to the signed-in page and the consent trigger; any
        // other result does nothing here.
        if (createAccountFlowResult == CreateAccountFlowResult.AccountCreatedWithSocialMedia)
        {
            marketingConsentTrigger.TryExecuteTriggerAsync();
            navigationService.NavigateToAsync<MyProfileSignedInViewModel>(_tag);
        }

        return Task.CompletedTask;
    }
}
