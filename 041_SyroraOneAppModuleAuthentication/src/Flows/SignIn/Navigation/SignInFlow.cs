/*
 * Runs one sign-in attempt and reports its stages as a replayed stream of progress values. Start
 * creates a fresh subject and hands SignIn to the no-internet popup guard. SignIn publishes a
 * start marker and then one outcome, turning the token and known exceptions into result types. The
 * shared _isSignIn flag lets Start tell whether SignIn ran at all, and Start emits a failure if it
 * did not.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.User.Contracts.Authentication;
using Syrora.OneApp.Lib.User.Contracts.Authentication.Exception;
using Syrora.OneApp.Lib.User.Contracts.DataLocation;
using Syrora.OneApp.Module.Authentication.Core.Flows.SignIn.Models;
using Syrora.OneApp.Module.Authentication.Core.Models;
using Syrora.OneApp.Module.Contracts.ReusableBlocks.Popups;

namespace Syrora.OneApp.Module.Authentication.Core.Flows.SignIn.Navigation;

public class SignInFlow : ISignInFlow
{
    private IAuthenticationManager _authenticationManager;
    private IPopupFacade _popups;
    private IPredictedDataResidencyProvider _predictedDataResidencyProvider;
    /// <summary>
    /// Set by SignIn when the guarded call actually invokes it; Start clears it and reads it after
    /// the guarded task completes.
    /// </summary>
    private bool _isSignIn;
    /// <summary>
    /// Recreated by each Start call, so results go to the stream most recently returned; it is null
    /// until the first Start, hence the null-conditional emits in SignIn.
    /// </summary>
    private ISubject<FlowProgress<SignInResult>>? _signInSubject;

    public SignInFlow(IAuthenticationManager authenticationManager, IPopupFacade popups,
        IPredictedDataResidencyProvider predictedDataResidencyProvider)
    {
        _authenticationManager = authenticationManager;
        _popups = popups;
        _predictedDataResidencyProvider = predictedDataResidencyProvider;
    }

    public IObservable<FlowProgress<SignInResult>> Start()
    {
        _isSignIn = false;
        // A replay subject keeps every emitted value, so a subscriber that attaches after Start
        // returns still sees the start marker and the outcome.
        _signInSubject = new ReplaySubject<FlowProgress<SignInResult>>();
        _popups.NoInternet.RunIfInternetAvailable(SignIn)
            .ToObservable()
            .Do(_ =>
            {
                // When SignIn already ran, it has emitted its own start and result, so nothing is
                // added. Otherwise the guard finished without calling SignIn, and the flow reports
                // a start followed by a login failure.
                if (_isSignIn)
                {
                    return;
                }

                _signInSubject.OnNext(new FlowStarted<SignInResult>());
                _signInSubject.OnNext(new UserLogInFailed());
            })
            .Subscribe();

        return _signInSubject;
    }

    private async Task SignIn()
    {
        // Set first, before any await, so the check in Start's completion callback finds it.
        _isSignIn = true;
        _signInSubject?.OnNext(new FlowStarted<SignInResult>());
        // The country lookup is awaited inside this try, so its exceptions reach these handlers
        // too; the general Exception handler comes last so the specific types match first.
        try
        {
            var authToken = await _authenticationManager.SignInAsync();
            // A null token maps to a failed login, otherwise to a logged-in result. For example, a
            // user whose Country is null carries the predicted country, and one with a country set
            // carries null.
            _signInSubject?.OnNext(authToken == null
                ? (SignInResult)new UserLogInFailed()
                : new UserLoggedIn(await GetUserDataLocationCountryIfNotSet()));
        }
        catch (ResetPasswordRequestedException)
        {
            _signInSubject?.OnNext(new ResetPasswordRequested());
        }
        catch (B2CServiceUnavailableException)
        {
            _signInSubject?.OnNext(new B2CServiceUnavailable());
        }
        catch (ExternalProviderException)
        {
            _signInSubject?.OnNext(new UserLogInFailed());
        }
        catch (Exception)
        {
            _signInSubject?.OnNext(new SomethingWentWrong());
        }
    }

    /// <summary>
    /// Returns null when no user is logged in or the user already has a country; only otherwise is
    /// the residency provider queried.
    /// </summary>
    private async Task<CountryEntity?> GetUserDataLocationCountryIfNotSet()
    {
        var loggedUser = await _authenticationManager.GetLoggedUserAsync();
        if (loggedUser != null && IsDataLocationNotSet(loggedUser))
        {
            var predictedCountry = await _predictedDataResidencyProvider.GetPredictedResidencyAsync();
            return predictedCountry;
        }

        return null;
    }

    private static bool IsDataLocationNotSet(LoggedUser user)
    {
        return user.Country == null;
    }
}
