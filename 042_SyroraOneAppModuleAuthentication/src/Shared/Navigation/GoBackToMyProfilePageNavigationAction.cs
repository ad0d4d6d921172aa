/*
 * Returns the user to the profile page. If a profile page is already on the navigation stack, it
 * is reused. Otherwise a new one is placed beneath the current page, so that a single pop lands on
 * it.
 */
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Navigation;
using Syrora.OneApp.Lib.UI.Navigation.Extensions;
using Syrora.OneApp.Module.Authentication.Core.Flows.MyProfile.ViewModels;
using Syrora.OneApp.Module.Authentication.Core.Flows.Shared.Navigation;
using Syrora.OneApp.Module.Authentication.UI.Flows.MyProfile.Views;
using Microsoft.Maui.Controls;
using System.Linq;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.Authentication.UI.Flows.Shared.Navigation
{
    public class GoBackToMyProfilePageNavigationAction : BaseNavigationAction, IGoBackToMyProfilePageNavigationAction, INavigationActionAsync
    {
        public async Task ExecuteAsync(NavigationTag tag, bool animated = true)
        {
            // The top page is read before either branch. It is only needed when no profile page
            // exists, and it is null on an empty stack, in which case nothing happens.
            Page parentPage = NavigationController.NavigationStack.LastOrDefault();

            if(NavigationController.NavigationStack.Any(p => p.GetType() == typeof(MyProfilePage)))
            {
                // Pages stacked above the existing profile page are dealt with first, so the pop
                // that follows ends on it.
                NavigationController.RemoveAfter(typeof(MyProfilePage), tag);
                await NavigationController.PopAsync(tag, true);
                return;
            }

            if(parentPage != null)
            {
                // A fresh profile page is built from its view model registration.
                Page myProfilePage = RegistratorViewExtensions.GetPage<MyProfileViewModel>();
                // Inserting it directly below the current top page makes the following pop reveal
                // it.
                NavigationController.InsertPageBefore(myProfilePage, parentPage, tag);
                await NavigationController.PopAsync(tag, true);
            }
        }
    }
}
