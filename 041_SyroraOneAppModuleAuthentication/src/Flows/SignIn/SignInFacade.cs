/*
 * Connects the sign-in flow to the caller's callback and to follow-up screens. Start stores the
 * callback and starts the flow, then splits its stream. It subscribes HandleSignInResult to the
 * result part and returns a task from the start part. Each result either closes through the
 * callback, opens the account flow in reset mode, or shows a popup. Dispose ends the subscription.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.User.Contracts.Authentication;
using Syrora.OneApp.Module.Authentication.Core.Flows.Shared.Models;
using Syrora.OneApp.Module.Authentication.Core.Flows.SignIn.Models;
using Syrora.OneApp.Module.Authentication.Core.Flows.SignIn.Navigation;
using Syrora.OneApp.Module.Authentication.Core.Flows.SignUp.Models;
using Syrora.OneApp.Module.Authentication.Core.Flows.SignUp.Navigation;
using Syrora.OneApp.Module.Authentication.Core.Models;
using Syrora.OneApp.Module.Contracts;
using Syrora.OneApp.Module.Contracts.Authentication;
using Syrora.OneApp.Module.Contracts.ReusableBlocks.Popups;
using static Syrora.OneApp.Module.Authentication.Core.Models.FlowProgressExtensions;

namespace Syrora.OneApp.Module.Authentication.Core.Flows.SignIn;

public sealed class SignInFacade : ISignInFacade, IDisposable
{
    private readonly ISignInFlow _signInFlow;
    private readonly IPopupFacade _popups;
    private readonly ICreateAccountFlow _createAccountFlow;
    /// <summary>
    /// Assigned in Start; default! leaves it null until then, which the null! comparisons in
    /// HandleSignInResult check for.
    /// </summary>
    private SignInCallback _signInCallback = default!;
    private IDisposable? _goToSignInSubscription;

    public SignInFacade(ISignInFlow signInFlow,
        IPopupFacade popups,
        ICreateAccountFlow createAccountFlow)
    {
        _signInFlow = signInFlow;
        _popups = popups;
        _createAccountFlow = createAccountFlow;
    }

    public Task Start(SignInCallback lifecycle)
    {
        _signInCallback = lifecycle;
        // The caller's task comes from isStarted, while values from progress are handled
        // asynchronously through DoAsync; the subscription is kept so Dispose can stop it.
        var (isStarted, progress) = _signInFlow.Start().Split();
        _goToSignInSubscription = progress.DoAsync(HandleSignInResult).Subscribe();

        return isStarted.ToTask();
    }

    private async Task HandleSignInResult(SignInResult signInResult)
    {
        // Only the five listed result types trigger an action; any other SignInResult passes
        // through the switch with no effect.
        switch (signInResult)
        {
            // A successful login and a failed one both just close through the callback; the
            // country carried by UserLoggedIn is not read here.
            case UserLoggedIn:
                if (_signInCallback != null!)
                {
                    await _signInCallback.OnClosing();
                }

                break;
            case UserLogInFailed:
                if (_signInCallback != null!)
                {
                    await _signInCallback.OnClosing();
                }

                break;
            case ResetPasswordRequested:
                // Starts the account flow in Reset check mode with an empty first argument.
                await _createAccountFlow.Start(
                    new CreateAccountNavigationParameter(string.Empty, CheckEmailType.Reset));
                break;
            case B2CServiceUnavailable:
                await _popups.ServiceNotAvailable.Start();
                break;
            case SomethingWentWrong:
                await _popups.SomethingWentWrong.Start(null);
                break;
        }
    }

    public void Dispose()
    {
        // Null when Start was never called, hence the null-conditional.
        _goToSignInSubscription?.Dispose();
    }
}
