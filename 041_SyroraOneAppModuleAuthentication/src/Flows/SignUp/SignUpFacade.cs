/*
 * Starts the create account flow at the email step (empty email, CheckEmailType.None). Start
 * returns a task that completes once the flow reports FlowStarted, not when it ends. The caller's
 * OnClosing then runs once for each result the flow reports.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Syrora.OneApp.Module.Authentication.Core.Flows.Shared.Models;
using Syrora.OneApp.Module.Authentication.Core.Flows.SignUp.Models;
using Syrora.OneApp.Module.Authentication.Core.Flows.SignUp.Navigation;
using Syrora.OneApp.Module.Authentication.Core.Models;
using Syrora.OneApp.Module.Contracts.Authentication;
using static Syrora.OneApp.Module.Authentication.Core.Models.FlowProgressExtensions;

namespace Syrora.OneApp.Module.Authentication.Core.Flows.SignUp;

/// <summary>
/// Starts account creation from the e-mail step (other modules' sign-up buttons); the caller's
/// callback runs when the flow ends with its result.
/// </summary>
public sealed class SignUpFacade : ISignUpFacade, IDisposable
{
    private readonly ICreateAccountFlow _createAccountFlow;
    private IDisposable? _resultSubscription;

    public SignUpFacade(ICreateAccountFlow createAccountFlow)
    {
        _createAccountFlow = createAccountFlow;
    }

    public Task Start(SignUpCallback lifecycle)
    {
        // Drops the previous run's subscription so its callback stops firing.
        _resultSubscription?.Dispose();
        // Split takes both the first FlowStarted and the results from the same flow stream.
        var (isStarted, progress) = _createAccountFlow
            .Start(new CreateAccountNavigationParameter(string.Empty, CheckEmailType.None))
            .Split();
        // SelectMany waits for OnClosing on each result; the result value itself is not passed on.
        _resultSubscription = progress
            .SelectMany(_ => Observable.FromAsync(lifecycle.OnClosing))
            .Subscribe();

        // ToTask completes with the first start signal from Split.
        return isStarted.ToTask();
    }

    public void Dispose()
    {
        _resultSubscription?.Dispose();
    }
}
