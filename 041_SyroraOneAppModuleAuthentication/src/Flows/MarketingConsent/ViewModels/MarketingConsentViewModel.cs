/*
 * Backs the marketing consent page. It holds the name fields, the localized texts and the
 * logged-in user's email, and turns each button into a GoNext call on the marketing consent flow.
 * The grant button validates the first name and forwards both names only when that check passes.
 * Grant, NotNow and Back are registered with this view model's execution blocker; the privacy
 * notice command is not.
 */
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Syrora.OneApp.Lib.UI.Core.Validation;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using Syrora.OneApp.Lib.User.Contracts.Authentication;
using Syrora.OneApp.Module.Authentication.Core.Flows.MarketingConsent.Models;
using Syrora.OneApp.Module.Authentication.Core.Flows.MarketingConsent.Navigation;
using Syrora.OneApp.Module.Authentication.Core.Flows.Shared.Validation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.Authentication.Core.Flows.MarketingConsent.ViewModels;

public class MarketingConsentViewModel : OneAppViewModel, IContainBackButton
{
    public MarketingConsentViewModel(
        IMarketingConsentFlow marketingConsentFlow,
        IAuthenticationManager authenticationManager,
        ILocalizer localizer,
        IAppConfiguration configuration)
    {
        // Only the first name has a rule. The last name may stay empty and is passed to the flow
        // exactly as typed.
        FirstName = new ValidatableObject<string> { Value = string.Empty }
            .AddRule(new NotNullOrEmptyRule(localizer.GetString("Authentication_MarketingConsent_FirstNameEmptyValidationMessage")));
        LastName = new ValidatableObject<string> { Value = string.Empty };
        // The localized privacy notice label fills the placeholder of the second description
        // paragraph.
        PrivacyData = string.Format(
            localizer.GetString("Authentication_MarketingConsent_DescriptionParagraph2"),
            localizer.GetString("Common_PrivacyNotice"));

        GrantCommand = ReactiveCommand
            .CreateFromTask(() =>
            {
                // Validation is forced so the rule runs even if the field was never edited. An
                // empty first name makes the command finish without calling the flow.
                FirstName.ForceValidation();

                if (FirstName is { IsValid: true, Value: not null })
                {
                    return marketingConsentFlow
                        .GoNext(GoNextVariant.Grant(FirstName.Value, LastName.Value));
                }

                return Task.CompletedTask;
            })
            .WithIsExecutingProperty(this, vm => vm.IsGrantCommandExecuting)
            .WithExecutionBlocker(this);

        NotNowCommand = ReactiveCommand
            .CreateFromTask(() => marketingConsentFlow.GoNext(GoNextVariant.NotNow))
            .WithIsExecutingProperty(this, vm => vm.IsNotNowCommandExecuting)
            .WithExecutionBlocker(this);

        // Unlike the other buttons, this command has no executing property and no execution
        // blocker.
        OpenPrivacyNoticeCommand = ReactiveCommand
            .CreateFromTask(() => marketingConsentFlow.GoNext(GoNextVariant.Privacy));

        // The application brand from configuration fills the placeholder of the first description
        // paragraph.
        DescriptionText = string.Format(localizer.GetString("Authentication_MarketingConsent_DescriptionParagraph"), configuration.ApplicationBrand);

        // The logged-in user is fetched when ToPropertyEx subscribes. A null user or null email
        // becomes an empty string, and the value is published on the main thread scheduler.
        Subscriptions.Add(
            Observable.FromAsync(authenticationManager.GetLoggedUserAsync)
                .Select(details => details?.Email ?? string.Empty)
                .ToPropertyEx(this, vm => vm.Email, scheduler: RxApp.MainThreadScheduler));

        GoBackCommand = ReactiveCommand
            .CreateFromTask(() => marketingConsentFlow.GoNext(GoNextVariant.Back))
            .WithExecutionBlocker(this);
    }

    public ICommand GrantCommand { get; }

    public ICommand NotNowCommand { get; }

    public ICommand OpenPrivacyNoticeCommand { get; }

    public string DescriptionText { get; }

    [Reactive]
    public ValidatableObject<string> FirstName { get; set; }

    [Reactive]
    public ValidatableObject<string> LastName { get; set; }

    [Reactive]
    public string PrivacyData { get; set; }

    [ObservableAsProperty]
    public string Email { get; }

    [ObservableAsProperty]
    public bool IsGrantCommandExecuting { get; }

    [ObservableAsProperty]
    public bool IsNotNowCommandExecuting { get; }

    public ICommand GoBackCommand { get; }

    public bool IsGoBackEnabled { get; } = false;
}
