/*
 * Fills a DryIoc registrator with the authentication module's dependencies. Core services are
 * registered first, then each page or bottom sheet is paired with its view model, and then two
 * navigation-action interfaces are mapped to their UI-layer classes. Configure is the only public
 * entry point, and callers pass in the registrator they are building.
 */
using CommunityToolkit.Maui;
using Syrora.OneApp.Lib.UI.Navigation.Extensions;
// using Syrora.OneApp.Lib.UI.Resources.TextsManager.Extensions;
using Syrora.OneApp.Module.Authentication.Core;
using Syrora.OneApp.Module.Authentication.Core.Flows.SignOut.Navigation;
using Syrora.OneApp.Module.Authentication.UI.Flows.DataLocation.Views;
using Syrora.OneApp.Module.Authentication.UI.Flows.DataTransferInProgress;
using Syrora.OneApp.Module.Authentication.UI.Flows.DeleteAccount.Views;
using Syrora.OneApp.Module.Authentication.UI.Flows.MarketingConsent.Views;
using Syrora.OneApp.Module.Authentication.UI.Flows.MyProfile.Views;
using Syrora.OneApp.Module.Authentication.UI.Flows.SendEmail.Views;
using Syrora.OneApp.Module.Authentication.UI.Flows.Shared.Navigation;
using Syrora.OneApp.Module.Authentication.UI.Flows.Shared.Views;
using Syrora.OneApp.Module.Authentication.UI.Flows.SignOut.Navigation;
using Syrora.OneApp.Module.Authentication.UI.Flows.SignUp.Views;
using DryIoc;
using Syrora.OneApp.Module.Authentication.Core.Flows.Shared.Navigation;
using Syrora.OneApp.Module.Authentication.Core.Flows.DataLocation.ViewModels;
using Syrora.OneApp.Module.Authentication.Core.Flows.DataLocation.Models;
using Syrora.OneApp.Module.Authentication.Core.Flows.MyProfile.ViewModels;
using Syrora.OneApp.Module.Authentication.Core.Flows.SignUp.ViewModels;
using Syrora.OneApp.Module.Authentication.Core.Flows.Shared.ViewModels;
using Syrora.OneApp.Module.Authentication.Core.Flows.SendEmail.ViewModels;
using Syrora.OneApp.Module.Authentication.Core.Flows.DeleteAccount.ViewModels;
using Syrora.OneApp.Module.Authentication.Core.Flows.MarketingConsent.ViewModels;

namespace Syrora.OneApp.Module.Authentication.UI;

public static class AuthenticationComposition
{
    public static void Configure(IRegistrator registrator)
    {
        // Core registrations are added before any UI registrations.
        AuthenticationCoreComposition.Configure(registrator);

        // Called as an extension method on the same registrator. It adds all page and view-model
        // pairs before the navigation actions below.
        registrator.ConfigurePages();

        // The interface comes from the core layer, and this line binds it to its UI-layer
        // implementation.
        registrator.Register<IReplaceMyProfileSignedInPageWithMyProfilePageNavigationAction, ReplaceMyProfileSignedInPageWithMyProfilePageNavigationAction>();
        registrator.Register<IGoBackToMyProfilePageNavigationAction, GoBackToMyProfilePageNavigationAction>();
    }

    /// <summary>
    /// Private extension, so only this class can call it. It makes 15 RegisterPage calls, which
    /// cover 7 pages and 8 bottom sheets. Both kinds use the same call, with the view type first
    /// and its view model second.
    /// </summary>
    private static void ConfigurePages(this IRegistrator registrator)
    {
        registrator.RegisterPage<MyProfileSignedInPage, MyProfileSignedInViewModel>();
        registrator.RegisterPage<MyProfilePage, MyProfileViewModel>();
        registrator.RegisterPage<DataLocationPage, DataLocationViewModel>();
        registrator.RegisterPage<DeleteAccountConfirmBottomSheet, DeleteAccountConfirmViewModel>();
        registrator.RegisterPage<DeleteAccountSuccessBottomSheet, DeleteAccountSuccessViewModel>();
        registrator.RegisterPage<CreateAccountPage, CreateAccountViewModel>();
        registrator.RegisterPage<CheckEmailPage, CheckEmailViewModel>();
        registrator.RegisterPage<DataTransferInProgressBottomSheet, DataTransferInProgressViewModel>();
        registrator.RegisterPage<SendEmailPage, SendEmailViewModel>();
        registrator.RegisterPage<MarketingConsentPage, MarketingConsentViewModel>();
        // The view and view model names differ here: this bottom sheet is bound to
        // ChangeDataLocationConfirmViewModel. Don't rename it to match the others without also
        // changing that view model.
        registrator.RegisterPage<ChangeDataLocationBottomSheet, ChangeDataLocationConfirmViewModel>();
        registrator.RegisterPage<ChangeDataLocationFailedBottomSheet, ChangeDataLocationFailedViewModel>();
        registrator.RegisterPage<ChangeDataLocationSucceedBottomSheet, ChangeDataLocationSucceedViewModel>();
        registrator.RegisterPage<ChangeDataLocationNotFinishedYetBottomSheet, ChangeDataLocationNotFinishedYetViewModel>();
        registrator.RegisterPage<ChangeDataLocationInProgressBottomSheet, ChangeDataLocationInProgressViewModel>();
    }
}
