/*
 * Backs the My Profile page. When account creation is enabled it offers sign-in and create-account
 * commands, and it always offers a back command that finishes the flow. It also shows consent
 * toggles for logged-in users, an alert bar and a theme choice. The selected theme mirrors the
 * theme selection controller through a subscription, and setting it from the page pushes the
 * choice back to the controller. Consent toggles are restarted through ActOnEveryObject and on
 * every OnNavigatedTo, and each is stopped in BeforeNavigatedFrom.
 */
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Input;
using Syrora.OneApp.Lib.Configuration.Contracts;
using Syrora.OneApp.Lib.UI.Core.AppThemes;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar;
using Syrora.OneApp.Lib.UI.Core.ViewModels.ToggleConsent;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using Syrora.OneApp.Lib.User.Contracts.Consent.Toggle;
using Syrora.OneApp.Module.Authentication.Core.Flows.MyProfile.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.Authentication.Core.Flows.MyProfile.ViewModels;

public class MyProfileViewModel : OneAppViewModel, INavigationAware, IContainBackButton, IContainAlertBar
{
    private readonly IThemeSelectionController _themeSelectionController;
    /// <summary>
    /// This backing field is written both by the controller subscription and by the SelectedTheme
    /// setter.
    /// </summary>
    private ThemeChoice _selectedTheme;

    public MyProfileViewModel(
        IMyProfileFlow myProfileFlow,
        IToggleConsentBuilder toggleConsentBuilder,
        ILocalizer localizer,
        IAlertBarViewModelBuilder alertBarViewModelBuilder,
        ILocalFeatureToggles featureToggles,
        IThemeSelectionController themeSelectionController)
    {
        _themeSelectionController = themeSelectionController;
        // Updates from the controller set the field directly instead of going through the property
        // setter, so a theme reported by the controller is not sent back to it through SetTheme.
        Subscriptions.Add(themeSelectionController.SelectedThemeObservable
            .Subscribe(theme => this.RaiseAndSetIfChanged(ref _selectedTheme, theme, nameof(SelectedTheme))));

        // When this toggle is off, SignInCommand and CreateAccountCommand are never assigned and
        // stay null.
        if (featureToggles.IsAccountCreationEnabled)
        {
            SignInCommand = ReactiveCommand
                .CreateFromTask(myProfileFlow.GoToSignedIn)
                .WithIsExecutingProperty(this, x => x.IsSignInLoading)
                .WithExecutionBlocker(this);

            CreateAccountCommand = ReactiveCommand
                .CreateFromTask(myProfileFlow.GoToCreateAccountFlow)
                .WithIsExecutingProperty(this, x => x.IsSignUpLoading)
                .WithExecutionBlocker(this);
        }

        GoBackCommand = ReactiveCommand.CreateFromTask(myProfileFlow.FinishFlow);

        // Only toggles viable for a logged-in user are built, and this view model is passed to
        // them as the executing blocker.
        ConsentToggles = toggleConsentBuilder
            .WithViabilities(ToggleViabilities.LoggedIn)
            .WithIsExecutingBlocker(this)
            .Build();

        // Each toggle passed to the first handler is restarted; the second handler does nothing.
        // The returned subscription is kept with the view model's other subscriptions.
        Subscriptions.Add(
            ConsentToggles.ActOnEveryObject(
                ctw => ctw.Restart(),
                _ => { }));

        // Two localized credential source names fill the placeholders of the other-credentials
        // sentence.
        OtherCredentialsText = string.Format(
            localizer.GetString("Authentication_MyProfile_OtherCredentials"),
            localizer.GetString("Authentication_MyProfile_OtherCredentialSource1"),
            localizer.GetString("Authentication_MyProfile_OtherCredentialSource2"));

        AlertBarViewModel = alertBarViewModelBuilder
            .Build();
    }

    public IAlertBarViewModel AlertBarViewModel { get; }

    public ObservableCollection<ToggleConsentWrapper> ConsentToggles { get; }

    public ICommand SignInCommand { get; }

    public ICommand CreateAccountCommand { get; }

    public ICommand GoBackCommand { get; }

    [ObservableAsProperty]
    public bool IsSignInLoading { get; }

    [ObservableAsProperty]
    public bool IsSignUpLoading { get; }

    public string OtherCredentialsText { get; }

    public bool IsThemeSelectionSupported => _themeSelectionController.IsThemeSelectionSupported;

    /// <summary>
    /// The theme the controller applies: a choice made here is set in it; its choices are shown here.
    /// </summary>
    public ThemeChoice SelectedTheme
    {
        get => _selectedTheme;
        set
        {
            // The property is raised first for the bound view. SetTheme is then called
            // unconditionally, even when the value did not change.
            this.RaiseAndSetIfChanged(ref _selectedTheme, value);
            _themeSelectionController.SetTheme(value);
        }
    }

    public void OnNavigatedTo()
    {
        // This pairs with BeforeNavigatedFrom, which stops every toggle when the page is left, so
        // each visit starts them again.
        foreach (var toggle in ConsentToggles)
        {
            toggle.Restart();
        }
    }

    public void BeforeNavigatedFrom()
    {
        foreach (var toggle in ConsentToggles)
        {
            toggle.Stop();
        }
    }
}
