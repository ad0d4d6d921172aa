/*
 * Swaps the MyProfileSignedInPage nearest the end of the navigation controller's stack for a page
 * resolved for MyProfileViewModel, passing the navigation tag along, and does all of this
 * synchronously.
 */
using System.Linq;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Navigation;
using Syrora.OneApp.Lib.UI.Navigation.Extensions;
using Syrora.OneApp.Module.Authentication.Core.Flows.MyProfile.ViewModels;
using Syrora.OneApp.Module.Authentication.Core.Flows.SignOut.Navigation;
using Syrora.OneApp.Module.Authentication.UI.Flows.MyProfile.Views;
using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Module.Authentication.UI.Flows.SignOut.Navigation;

/// <inheritdoc cref="IReplaceMyProfileSignedInPageWithMyProfilePageNavigationAction" />
public class ReplaceMyProfileSignedInPageWithMyProfilePageNavigationAction : BaseNavigationAction, IReplaceMyProfileSignedInPageWithMyProfilePageNavigationAction
{
    /// <inheritdoc />
    public Task ExecuteAsync(NavigationTag tag, bool animated = true)
    {
        // Exact type comparison skips subclasses of MyProfileSignedInPage, and LastOrDefault picks
        // the entry nearest the end of the stack when several exist.
        var page = NavigationController.NavigationStack
            .LastOrDefault(p => p.GetType() == typeof(MyProfileSignedInPage));
        // With no matching page, the stack is left unchanged.
        if (page is not null)
        {
            var myProfilePage = RegistratorViewExtensions.GetPage<MyProfileViewModel>();
            // The new page is passed first and the page being replaced second.
            NavigationController.SubstitutePage(myProfilePage, page, tag);
        }
        
        return Task.CompletedTask;
    }
}
