/*
 * Sends the Android back button to the top popup when any popup is open, and otherwise to the page
 * of the app's first window.
 */
using Syrora.OneApp.Lib.UI.Navigation;
using Mopups.Droid.Implementation;
using AndroidX.Activity;

namespace Syrora.OneApp.Platforms.Android.Handlers
{
    public sealed class OnBackPressedHandler : OnBackPressedCallback
    {
        /// <summary>
        /// Passing true registers the callback as enabled, so it handles back presses as soon as it
        /// is added.
        /// </summary>
        public OnBackPressedHandler() : base(true)
        {
        }

        public override void HandleOnBackPressed()
        {
            var navigationProvider = Application.Current.ResolveService<INavigationProvider>();
            if (navigationProvider.PopupNavigationController.PopupStack.Any())
                AndroidMopups.SendBackPressed();
            else
                Application.Current?.Windows[0].Page?.SendBackButtonPressed();
        }
    }
}
