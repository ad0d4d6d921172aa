/*
 * Create account screen. The email path trims and validates the address, then asks the flow to
 * continue with CheckEmailType.Activation and ValidateEmail as callback. A result reported back
 * goes into EmailErrorRule and validation runs again, so the flow's InvalidEmail shows the same
 * message as a bad format. Social buttons skip validation and send an empty email with the chosen
 * SocialMediaType. The continue, social and back commands pass through WithExecutionBlocker, and
 * each continue command reports its running state in its own property.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Syrora.OneApp.Lib.UI.Core.Validation;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using Syrora.OneApp.Lib.User.Contracts.Authentication;
using Syrora.OneApp.Module.Authentication.Core.Flows.Shared.Models;
using Syrora.OneApp.Module.Authentication.Core.Flows.Shared.Validation;
using Syrora.OneApp.Module.Authentication.Core.Flows.SignUp.Models;
using Syrora.OneApp.Module.Authentication.Core.Flows.SignUp.Navigation;

namespace Syrora.OneApp.Module.Authentication.Core.Flows.SignUp.ViewModels;

/// <summary>
/// Creating an account with an email address or a social media account; the privacy notice opens from the text.
/// </summary>
public class CreateAccountViewModel : OneAppViewModel, IContainBackButton
{
    private readonly ICreateAccountFlow _createAccountFlow;
    /// <summary>
    /// Kept as a field so ValidateEmail can set its Result after the flow answers.
    /// </summary>
    private readonly EmailErrorRule _emailErrorRule;

    public CreateAccountViewModel(ICreateAccountFlow createAccountFlow, ILocalizer localizer)
    {
        _createAccountFlow = createAccountFlow;

        ContinueCommand = ReactiveCommand.CreateFromTask(ContinueActionAsync)
            .WithIsExecutingProperty(this, vm => vm.IsContinueCommandExecuting)
            .WithExecutionBlocker(this);
        ContinueWithAppleCommand = ReactiveCommand.CreateFromTask(() => ContinueWith(SocialMediaType.Apple))
            .WithIsExecutingProperty(this, vm => vm.IsContinueWithAppleCommandExecuting)
            .WithExecutionBlocker(this);
        ContinueWithFacebookCommand = ReactiveCommand.CreateFromTask(() => ContinueWith(SocialMediaType.Facebook))
            .WithIsExecutingProperty(this, vm => vm.IsContinueWithFacebookCommandExecuting)
            .WithExecutionBlocker(this);
        ContinueWithGoogleCommand = ReactiveCommand.CreateFromTask(() => ContinueWith(SocialMediaType.Google))
            .WithIsExecutingProperty(this, vm => vm.IsContinueWithGoogleCommandExecuting)
            .WithExecutionBlocker(this);
        // Unlike the other commands, this one is not passed through WithExecutionBlocker.
        OpenPrivacyNoticeCommand = ReactiveCommand.CreateFromTask(createAccountFlow.GoNextAsync);
        GoBackCommand = ReactiveCommand.CreateFromTask(createAccountFlow.FinishFlow).WithExecutionBlocker(this);

        // One localized message serves both the format rule and the flow's InvalidEmail result.
        var noValidEmail = localizer.GetString("Authentication_CreateAccount_NotValidEmailMessage");
        // Only InvalidEmail is given a message in this map.
        _emailErrorRule = new EmailErrorRule(new Dictionary<CreateAccountFlowResult, string>
        {
            { CreateAccountFlowResult.InvalidEmail, noValidEmail }
        });
        // The format rule is added before the flow error rule.
        Email = new ValidatableObject<string> { Value = string.Empty }
            .AddRule(new EmailRule(noValidEmail))
            .AddRule(_emailErrorRule);
    }

    public ICommand ContinueCommand { get; }
    public ICommand ContinueWithAppleCommand { get; }
    public ICommand ContinueWithFacebookCommand { get; }
    public ICommand ContinueWithGoogleCommand { get; }
    public ICommand OpenPrivacyNoticeCommand { get; }
    public ICommand GoBackCommand { get; }

    [Reactive] public ValidatableObject<string> Email { get; set; }

    [Reactive] public string PrivacyData { get; set; } = string.Empty;

    [ObservableAsProperty] public bool IsContinueCommandExecuting { get; }
    [ObservableAsProperty] public bool IsContinueWithAppleCommandExecuting { get; }
    [ObservableAsProperty] public bool IsContinueWithFacebookCommandExecuting { get; }
    [ObservableAsProperty] public bool IsContinueWithGoogleCommandExecuting { get; }

    private async Task ContinueActionAsync()
    {
        // With a null value, Continue returns without validating or calling the flow.
        if (Email.Value == null)
            return;

        Email.Value = Email.Value.Trim();
        // Validation is forced here so the check runs at Continue before IsValid is read.
        Email.ForceValidation();
        if (!Email.IsValid)
            return;

        await _createAccountFlow.GoNextAsync(
            new CreateAccountNavigationParameter(Email.Value, CheckEmailType.Activation, onFlowResult: ValidateEmail));
    }

    private Task ContinueWith(SocialMediaType socialMediaType)
    {
        // Social sign-up sends no email, so the email rules are not checked.
        return _createAccountFlow.GoNextAsync(
            new CreateAccountNavigationParameter(string.Empty, CheckEmailType.Activation, socialMediaType));
    }

    private void ValidateEmail(CreateAccountFlowResult flowResult)
    {
        // Result is set before forcing validation so the rule checks the new result.
        _emailErrorRule.Result = flowResult;
        Email.ForceValidation();
    }
}
