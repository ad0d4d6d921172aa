/*
 * Collects an email address for a reset request and passes it to the create-account flow as a
 * CheckEmailNavigationParameter of type Reset. It first trims the address and checks it locally
 * with two rules. The flow can later report a result through the ValidateEmail callback. That
 * result is stored on the shared EmailErrorRule, and the email is validated again so a flow-side
 * InvalidEmail shows the localized message.
 */
using Syrora.OneApp.Lib.UI.Core;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Syrora.OneApp.Lib.UI.Core.Validation;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using Syrora.OneApp.Module.Authentication.Core.Flows.SignUp.Models;
using Syrora.OneApp.Module.Authentication.Core.Flows.SignUp.Navigation;
using Syrora.OneApp.Module.Authentication.Core.Flows.Shared.Models;
using Syrora.OneApp.Module.Authentication.Core.Flows.Shared.Validation;
using DryIoc;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Syrora.OneApp.Module.Authentication.Core.Flows.SendEmail.ViewModels;

public class SendEmailViewModel : OneAppViewModel, IContainBackButton
{
    private readonly ICreateAccountFlow _createAccountFlow;
    /// <summary>
    /// Kept as a field because ValidateEmail sets its Result later. The same instance is also one
    /// of Email's rules, so that state is shared between the two.
    /// </summary>
    private readonly EmailErrorRule _emailErrorRule;

    public SendEmailViewModel(
        ICreateAccountFlow createAccountFlow,
        ILocalizer localizer)
    {
        _createAccountFlow = createAccountFlow;

        ContinueCommand = ReactiveCommand
            .CreateFromTask(ContinueActionAsync)
            .WithIsExecutingProperty(this, vm => vm.IsContinueCommandExecuting)
            .WithExecutionBlocker(this);
        GoBackCommand = ReactiveCommand
            .CreateFromTask(createAccountFlow.FinishFlow)
            .WithExecutionBlocker(this);

        // Only InvalidEmail has a message here, so any other result passed back makes this rule
        // pass.
        _emailErrorRule = new EmailErrorRule(new Dictionary<CreateAccountFlowResult, string>
        {
            { CreateAccountFlowResult.InvalidEmail, localizer.GetString("Authentication_CreateAccount_NotValidEmailMessage")}
        });
        
        // Same localized text as above, used for the local format check.
        var noValidEmail = localizer.GetString("Authentication_CreateAccount_NotValidEmailMessage");
        Email = new ValidatableObject<string> { Value = string.Empty }
            .AddRule(new EmailRule(noValidEmail))
            .AddRule(_emailErrorRule);
    }

    public ICommand ContinueCommand { get; }

    public ICommand GoBackCommand { get; }

    [Reactive]
    public ValidatableObject<string> Email { get; set; }

    [ObservableAsProperty]
    public bool IsContinueCommandExecuting { get; }

    private async Task ContinueActionAsync()
    {
        // Guard needed because Trim on a null value would throw.
        if (Email.Value == null)
            return;
        
        Email.Value = Email.Value.Trim();
        Email.ForceValidation();
        if (!Email.IsValid)
            return;

        // ValidateEmail is passed as the callback so the flow can feed its result back into this
        // screen's validation.
        var navigationParameter =
            new CheckEmailNavigationParameter(Email.Value, CheckEmailType.Reset, ValidateEmail);
        await _createAccountFlow.GoNextAsync(navigationParameter);
    }
    
    private void ValidateEmail(CreateAccountFlowResult flowResult)
    {
        // Result must be set before ForceValidation. EmailErrorRule reads Result in Validate and
        // then clears it.
        _emailErrorRule.Result = flowResult;
        Email.ForceValidation();
    }
}
