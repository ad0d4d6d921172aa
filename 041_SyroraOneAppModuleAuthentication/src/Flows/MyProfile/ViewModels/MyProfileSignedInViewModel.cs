/*
 * View model for the signed-in profile page, showing the user's email, the selected data-location
 * country, consent toggles, an alert bar and theme choice. Its commands hand off to IMyProfileFlow
 * for data location, account deletion, sign-out and leaving the section. User details are loaded
 * again and the toggles restarted each time the page is navigated to, and the toggles are stopped
 * before it is left. The theme is kept in sync both ways with IThemeSelectionController.
 */
namespace Syrora.OneApp.Module.Authentication.Core.Flows.MyProfile.ViewModels;

using System;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Windows.Input;
using Syrora.OneApp.Lib.UI.Core.AppThemes;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Lib.UI.Core.ViewModels.ToggleConsent;
using Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar;
using Syrora.OneApp.Lib.User.Contracts.Authentication;
using Syrora.OneApp.Lib.User.Contracts.DataLocation;
using Syrora.OneApp.Module.Authentication.Core.Consents;
using Syrora.OneApp.Module.Authentication.Core.Flows.MyProfile.Navigation;
using Syrora.OneApp.Module.Authentication.Core.Models;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

/// <summary>
/// Represents the ViewModel of the "Signed In" version of the My Profile Page.
/// </summary>
public class MyProfileSignedInViewModel : OneAppViewModel, INavigationAware, IContainBackButton, IContainAlertBar
{
    private readonly IAuthenticationManager authenticationManager;
    private readonly IDataLocationService dataLocationService;
    private readonly IThemeSelectionController themeSelectionController;
    /// <summary>
    /// Backing field for SelectedTheme, written both by the controller's observable and by the
    /// property setter.
    /// </summary>
    private ThemeChoice selectedTheme;

    public MyProfileSignedInViewModel(
        IMyProfileFlow myProfileFlow,
        IAuthenticationManager authenticationManager,
        IToggleConsentBuilder toggleConsentBuilder,
        IDataLocationService dataLocationService,
        IAlertBarViewModelBuilder alertBarViewModelBuilder,
        IThemeSelectionController themeSelectionController)
    {
        this.authenticationManager = authenticationManager;
        this.dataLocationService = dataLocationService;
        this.themeSelectionController = themeSelectionController;
        // Theme changes pushed from the controller go straight to the field and raise the
        // SelectedTheme change, without calling SetTheme again.
        this.Subscriptions.Add(themeSelectionController.SelectedThemeObservable
            .Subscribe(theme => this.RaiseAndSetIfChanged(ref selectedTheme, theme, nameof(SelectedTheme))));

        // The lambda calls GoToDataLocationFlow with no predicted country, and the command's
        // running state feeds IsDataLocationInitializing.
        DataLocationCommand = ReactiveCommand.CreateFromTask(() => myProfileFlow.GoToDataLocationFlow())
            .WithExecutionBlocker(this)
            .WithIsExecutingProperty(this, x => x.IsDataLocationInitializing);

        DeleteAccountCommand = ReactiveCommand.CreateFromTask(myProfileFlow.GoToDeleteAccountFlow)
            .WithExecutionBlocker(this);

        // The sign-out is awaited before navigating, so the signed-out page is reached only after
        // SignOutAsync has completed.
        SignOutCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                await this.authenticationManager.SignOutAsync();
                await myProfileFlow.GoToSignedOut();
            })
            .WithExecutionBlocker(this);

        // Leaving the page removes all tagged My Profile pages instead of popping just this one.
        GoBackCommand = ReactiveCommand.CreateFromTask(myProfileFlow.FinishFlow);

        ConsentToggles = toggleConsentBuilder
           .WithViabilities(Lib.User.Contracts.Consent.Toggle.ToggleViabilities.SignedIn)
           .WithIsExecutingBlocker(this)
           .Build();

        // Each toggle wrapper reached by ActOnEveryObject is restarted by the first callback; the
        // second callback does nothing.
        this.Subscriptions.Add(
            ConsentToggles.ActOnEveryObject(
                ctw => ctw.Restart(),
                _ => { }));

        AlertBarViewModel = alertBarViewModelBuilder.Build();
    }

    [ObservableAsProperty]
    public string? UserName { get; }

    [ObservableAsProperty]
    public string? AccountCountryName { get; }

    [ObservableAsProperty]
    public bool IsDataLocationInitializing { get; }

    public ObservableCollection<ToggleConsentWrapper> ConsentToggles { get; }

    public IAlertBarViewModel AlertBarViewModel { get; }

    public ICommand DataLocationCommand { get; }

    public ICommand DeleteAccountCommand { get; }

    public ICommand SignOutCommand { get; }

    public ICommand GoBackCommand { get; }

    public bool IsThemeSelectionSupported => themeSelectionController.IsThemeSelectionSupported;

    /// <summary>
    /// The theme the controller applies: a choice made here is set in it; its choices are shown here.
    /// </summary>
    public ThemeChoice SelectedTheme
    {
        get => selectedTheme;
        // A value chosen in the view is raised as a change and then passed to the controller on
        // every set, even when it is unchanged.
        set
        {
            this.RaiseAndSetIfChanged(ref selectedTheme, value);
            themeSelectionController.SetTheme(value);
        }
    }

    public void OnNavigatedTo()
    {
        // Runs on every visit, so a user who signs out and back in sees the current account
        // details.
        this.GetUserDetails();

        // Restart Toggles since user can sign in back after logout
        foreach (var toggle in this.ConsentToggles)
        {
            toggle.Restart();
        }
    }

    private void GetUserDetails()
    {
        // A null user gives an empty string rather than null for UserName.
        Observable.FromAsync(() => this.authenticationManager.GetLoggedUserAsync())
            .Select(details => details?.Email ?? string.Empty)
            .ToPropertyEx(this, vm => vm.UserName);

        // A null country is filtered out, so AccountCountryName keeps its earlier value when no
        // country is selected.
        Observable.FromAsync(() => this.dataLocationService.GetSelectedCountry())
            .Where(country => country != null)
            .Select(country => country!.Name)
            .ToPropertyEx(this, vm => vm.AccountCountryName);
    }

    public void BeforeNavigatedFrom()
    {
        // Paired with the restarts in OnNavigatedTo, so each toggle is running only while this
        // page is shown.
        foreach (var toggle in this.ConsentToggles)
        {
            toggle.Stop();
        }
    }
}
