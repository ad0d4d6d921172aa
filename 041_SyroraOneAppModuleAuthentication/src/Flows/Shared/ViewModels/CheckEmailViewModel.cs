/*
 * Backs the screen shown after an email is submitted. HandleInputParameter receives the parameter,
 * picks an activation or reset message and formats the email into it. The parameter is stored so
 * SendAgainCommand can hand the same object back to the flow's GoNextAsync. CompleteCommand and
 * GoBackCommand both finish the flow.
 */
using DryIoc;
using Syrora.OneApp.Lib.UI.Core;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using Syrora.OneApp.Module.Authentication.Core.Flows.SignUp.Navigation;
using Syrora.OneApp.Module.Authentication.Core.Flows.Shared.Models;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Reactive.Linq;
using System.Windows.Input;

namespace Syrora.OneApp.Module.Authentication.Core.Flows.Shared.ViewModels;

public class CheckEmailViewModel : ReactiveObject, INavigationAware<CheckEmailNavigationParameter>, IContainBackButton
{
    private readonly ILocalizer _localizer;

    /// <summary>
    /// Default used until HandleInputParameter runs, so SendAgainCommand never passes null; it has
    /// an empty email and the Activation type.
    /// </summary>
    private CheckEmailNavigationParameter _navigationParameter = new CheckEmailNavigationParameter(string.Empty, CheckEmailType.Activation);

    public CheckEmailViewModel(ICreateAccountFlow createAccountFlow, ILocalizer localizer)
    {
        _localizer = localizer;

        ActivationEmailInfo = string.Empty;

        CompleteCommand = ReactiveCommand.CreateFromTask(createAccountFlow.FinishFlow);
        GoBackCommand = ReactiveCommand.CreateFromTask(createAccountFlow.FinishFlow);
        // The lambda reads the field when the command runs, so it sends the latest parameter,
        // including its OnFlowResult callback.
        SendAgainCommand = ReactiveCommand.CreateFromTask(() => createAccountFlow.GoNextAsync(_navigationParameter));
    }

    public ICommand CompleteCommand { get; }

    public ICommand GoBackCommand { get; }

    public ICommand SendAgainCommand { get; }

    [Reactive]
    public string ActivationEmailInfo { get; set; }

    [Reactive]
    public CheckEmailType EmailType { get; set; }

    public void HandleInputParameter(CheckEmailNavigationParameter param)
    {
        // Any type other than Activation, such as Reset, selects the reset message.
        var langKey = param.Type == CheckEmailType.Activation
            ? "Authentication_CheckEmail_ActivationEmailSent"
            : "Authentication_CheckEmail_ResetEmailSent";

        _navigationParameter = param;
        EmailType = param.Type;
        // The email fills the format placeholder of the localized text.
        ActivationEmailInfo = string.Format(_localizer.GetString(langKey), param.Email);
    }
}
