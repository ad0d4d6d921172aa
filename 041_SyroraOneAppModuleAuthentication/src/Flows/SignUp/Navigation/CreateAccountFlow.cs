/*
 * Drives the account-creation and password-reset screens and reports the outcome as a stream of
 * FlowProgress values. Start opens the first screen and returns a fresh ReplaySubject. Each later
 * GoNextAsync call is dispatched through _goNextFactory by the screen recorded in
 * _currentViewModel. The sign-up and reset handlers call the authentication manager and may open
 * the check-email screen. They then push one result and complete the subject. Every page is pushed
 * under one NavigationTag, so FinishFlow and GoBackAsync act only on this flow's pages. Start must
 * run before GoNextAsync; the subject is null until then, which is why every emit uses ?..
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.LogPoints.Contracts;
using Syrora.OneApp.Lib.Networking.Contracts.MarketingDocument;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.User.Contracts.Authentication;
using Syrora.OneApp.Lib.User.Contracts.Authentication.Exception;
using Syrora.OneApp.Module.Authentication.Core.Flows.SignUp.Models;
using Syrora.OneApp.Module.Authentication.Core.Flows.SignUp.ViewModels;
using Syrora.OneApp.Module.Authentication.Core.Flows.Shared.Models;
using Syrora.OneApp.Module.Authentication.Core.Flows.Shared.ViewModels;
using Syrora.OneApp.Module.Authentication.Core.Models;
using Syrora.OneApp.Module.Contracts;
using Syrora.OneApp.Module.Contracts.ReusableBlocks.Popups;
using Syrora.OneApp.Module.Authentication.Core.Flows.SendEmail.ViewModels;

namespace Syrora.OneApp.Module.Authentication.Core.Flows.SignUp.Navigation;

public class CreateAccountFlow : ICreateAccountFlow
{
    private readonly INavigationService _navigationService;
    private readonly IMarketingDocumentExplorer _marketingDocumentExplorer;
    private readonly IAuthenticationManager _authenticationManager;
    private readonly IPopupFacade _popups;
    private readonly IPrivacyNoticeEventLogger _privacyNoticeEventLogger;
    /// <summary>
    /// Every navigation call in this class uses this tag, so RemovePagesAsync in FinishFlow clears
    /// exactly the pages this flow pushed.
    /// </summary>
    private readonly NavigationTag _tag = new("CreateAccountFlow");

    /// <summary>
    /// Maps the screen currently shown to the handler run when that screen asks to continue. Its
    /// keys are exactly the three types NavigateTo and CheckEmailGoNext can assign, so the lookup
    /// in GoNextAsync finds a key.
    /// </summary>
    private readonly IDictionary<Type,
        Func<AuthenticationNavigationParameterBase?, Task>>
        _goNextFactory;

    /// <summary>
    /// Recreated by each Start. After OnCompleted it ignores further values until Start runs again.
    /// </summary>
    private ReplaySubject<FlowProgress<CreateAccountFlowResult>> _createAccountSubject = null!;
    /// <summary>
    /// Holds the subscription that emits FlowStarted; Start disposes it so a restarted flow never
    /// emits into a stale subject.
    /// </summary>
    private IDisposable _createAccountSubscription;

    /// <summary>
    /// Defaults to the create-account screen, so GoNextAsync before any navigation uses the sign-up
    /// handler.
    /// </summary>
    private Type _currentViewModel = typeof(CreateAccountViewModel);

    public CreateAccountFlow(
        INavigationService navigationService,
        IMarketingDocumentExplorer marketingDocumentExplorer,
        IAuthenticationManager authenticationManager,
        IPopupFacade popups,
        IPrivacyNoticeEventLogger privacyNoticeEventLogger)
    {
        _navigationService = navigationService;
        _marketingDocumentExplorer = marketingDocumentExplorer;
        _authenticationManager = authenticationManager;
        _popups = popups;
        _privacyNoticeEventLogger = privacyNoticeEventLogger;
        _goNextFactory =
            new Dictionary<Type,
                Func<AuthenticationNavigationParameterBase?, Task>>
            {
                {
                    typeof(CreateAccountViewModel), param =>
                    {
                        // Throws InvalidCastException if the current screen is the sign-up screen
                        // but the parameter is a different subclass.
                        return CreateAccountGoNext((CreateAccountNavigationParameter)param!);
                    }
                },
                {
                    typeof(SendEmailViewModel), param => _popups.NoInternet.RunIfInternetAvailable(() =>
                        ResetPasswordGoNext((CheckEmailNavigationParameter)param!))
                },
                {
                    typeof(CheckEmailViewModel), param => _popups.NoInternet.RunIfInternetAvailable(() =>
                        CheckEmailGoNext(param!))
                }
            };
    }

    /// <summary>
    /// Throws ArgumentOutOfRangeException synchronously for an unknown CheckEmailType, before any
    /// subject is returned.
    /// </summary>
    public IObservable<FlowProgress<CreateAccountFlowResult>> Start(
        CreateAccountNavigationParameter navigationParameter)
    {
        _createAccountSubscription?.Dispose();
        // A ReplaySubject lets a caller that subscribes after navigation finishes still receive
        // FlowStarted.
        _createAccountSubject = new ReplaySubject<FlowProgress<CreateAccountFlowResult>>();

        var task = navigationParameter.Type switch
        {
            CheckEmailType.None => NavigateTo<CreateAccountViewModel>(),
            CheckEmailType.Activation => NavigateTo<CreateAccountViewModel>(),
            CheckEmailType.Reset => NavigateTo<SendEmailViewModel>(),
            _ => throw new ArgumentOutOfRangeException()
        };

        // FlowStarted is emitted only once the first navigation task finishes.
        _createAccountSubscription = task
            .ToObservable()
            .Subscribe(
                _ => { _createAccountSubject.OnNext(new FlowStarted<CreateAccountFlowResult>()); });

        return _createAccountSubject.AsObservable();
    }

    public Task FinishFlow()
    {
        return _navigationService.RemovePagesAsync(_tag);
    }

    public Task GoNextAsync(AuthenticationNavigationParameterBase? navigationParameter)
    {
        return _goNextFactory[_currentViewModel].Invoke(navigationParameter);
    }

    public Task GoNextAsync()
    {
        // Sends an empty email with type None, so on the sign-up screen this opens the privacy
        // notice instead of signing up.
        return _goNextFactory[_currentViewModel].Invoke(
            new CreateAccountNavigationParameter(string.Empty, CheckEmailType.None));
    }

    private async Task ResetPasswordGoNext(CheckEmailNavigationParameter navigationParameter)
    {
        var result = await _authenticationManager.ResetPasswordAsync(navigationParameter.Email);
        switch (result)
        {
            // Both outcomes lead to the same check-email screen and PasswordResetSend result.
            case AccountFlowResult.Success:
            case AccountFlowResult.UserNotExistsInTenant:
                await NavigateTo<CheckEmailViewModel, CheckEmailNavigationParameter>(navigationParameter);
                _createAccountSubject?.OnNext(CreateAccountFlowResult.PasswordResetSend);
                break;
            // Unlike the other outcomes, this one stays on the current screen and also reports
            // through the parameter's callback.
            case AccountFlowResult.InvalidEmail:
                navigationParameter.OnFlowResult(CreateAccountFlowResult.InvalidEmail);
                _createAccountSubject?.OnNext(CreateAccountFlowResult.InvalidEmail);
                break;
            default:
                await _popups.SomethingWentWrong.Start(null);
                _createAccountSubject?.OnNext(CreateAccountFlowResult.Unknown);
                break;
        }

        // Completes the stream whatever the outcome, so each reset attempt ends the flow's
        // observable.
        _createAccountSubject?.OnCompleted();
    }

    private Task CreateAccountGoNext(CreateAccountNavigationParameter navigationParameter)
    {
        // Type None opens the privacy notice with a no-op callback, the service-unavailable popup,
        // and an acknowledgement log of false. Otherwise SocialMediaType chooses email or social
        // sign-up; for example Activation with None goes to SignUpInternal.
        return _popups.NoInternet.RunIfInternetAvailable(() => navigationParameter switch
        {
            { Type: CheckEmailType.None } => _marketingDocumentExplorer.Open(
                MarketingDocumentType.PrivacyNotice,
                () => Task.CompletedTask,
                GoToServiceUnavailable,
                () => _privacyNoticeEventLogger.LogPrivacyEventAcknowledgedEvent(false)),
            { SocialMediaType: SocialMediaType.None } => SignUpInternal(navigationParameter),
            _ => SignUpWithSocialMedia(navigationParameter)
        });
    }

    private Task CheckEmailGoNext(AuthenticationNavigationParameterBase parameter)
    {
        // Before going back, records which screen the back step reveals: SendEmailViewModel for
        // resets, otherwise the sign-up screen. That keeps later GoNextAsync calls routed
        // correctly.
        _currentViewModel = parameter.Type switch
        {
            CheckEmailType.Reset => typeof(SendEmailViewModel),
            _ => typeof(CreateAccountViewModel)
        };

        return _navigationService.GoBackAsync(_tag);
    }

    private async Task SignUpWithSocialMedia(CreateAccountNavigationParameter navigationParameter)
    {
        try
        {
            var result = await _authenticationManager.SignUpAsync(navigationParameter.SocialMediaType);
            // A null result from the manager counts as an unknown failure rather than success.
            if (result != null)
            {
                // Pages are removed before the success result is emitted, so subscribers see the
                // flow already closed.
                await FinishFlow();
                _createAccountSubject?.OnNext(
                    CreateAccountFlowResult.AccountCreatedWithSocialMedia);
            }
            else
            {
                _createAccountSubject?.OnNext(CreateAccountFlowResult.Unknown);
            }

            _createAccountSubject?.OnCompleted();
        }
        catch (B2CServiceUnavailableException)
        {
            // A service-unavailable failure shows its own popup. Provider errors emit Unknown
            // silently, and any other exception shows the generic popup.
            await _popups.ServiceNotAvailable.Start();
            _createAccountSubject?.OnNext(CreateAccountFlowResult.Unknown);
            _createAccountSubject?.OnCompleted();
        }
        catch (ExternalProviderException)
        {
            _createAccountSubject?.OnNext(CreateAccountFlowResult.Unknown);
            _createAccountSubject?.OnCompleted();
        }
        catch (Exception)
        {
            await _popups.SomethingWentWrong.Start(null);
            _createAccountSubject?.OnNext(CreateAccountFlowResult.Unknown);
            _createAccountSubject?.OnCompleted();
        }
    }

    private async Task SignUpInternal(CreateAccountNavigationParameter navigationParameter)
    {
        var result = await _authenticationManager.SignUpAsync(navigationParameter.Email);
        switch (result)
        {
            // The check-email parameter carries the same email, type and callback, so the next
            // step can go back to the matching screen.
            case AccountFlowResult.Success:
                await NavigateTo<CheckEmailViewModel, CheckEmailNavigationParameter>(new CheckEmailNavigationParameter(navigationParameter
                    .Email, navigationParameter.Type, navigationParameter.OnFlowResult));

                navigationParameter.OnFlowResult(CreateAccountFlowResult.AccountCreatedInternal);
                _createAccountSubject?.OnNext(CreateAccountFlowResult.AccountCreatedInternal);
                break;
            // This outcome emits only on the subject and does not call the parameter's callback.
            case AccountFlowResult.InvalidEmail:
                _createAccountSubject?.OnNext(CreateAccountFlowResult.InvalidEmail);
                break;
            case AccountFlowResult.UserAlreadyExists:
                navigationParameter.OnFlowResult(CreateAccountFlowResult.AccountExist);
                _createAccountSubject?.OnNext(CreateAccountFlowResult.AccountExist);
                break;
            default:
                await _popups.SomethingWentWrong.Start(null);
                _createAccountSubject?.OnNext(CreateAccountFlowResult.Unknown);
                break;
        }

        // Runs after every branch, so each email sign-up attempt finishes the stream.
        _createAccountSubject?.OnCompleted();
    }

    private Task GoToServiceUnavailable()
    {
        return _popups.ServiceNotAvailable.Start();
    }

    private Task NavigateTo<T>()
    {
        // Set before awaiting navigation, so GoNextAsync issued during the transition already
        // dispatches to the new screen.
        _currentViewModel = typeof(T);

        return _navigationService.NavigateToAsync<T>(_tag, true);
    }

    private Task NavigateTo<T, TParam>(TParam navigationParameter)
        where T : INavigationAware<TParam>
    {
        // The constraint ties the target screen to the parameter type it accepts, such as
        // CheckEmailViewModel with CheckEmailNavigationParameter.
        _currentViewModel = typeof(T);

        return _navigationService.NavigateToAsync<T, TParam>(_tag, navigationParameter);
    }
}
