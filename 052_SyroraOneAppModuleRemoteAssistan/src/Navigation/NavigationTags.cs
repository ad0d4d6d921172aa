/*
 * Names the navigation stacks this module pushes to. A flow clears its own pages by passing its
 * tag to RemovePagesAsync.
 */
using Syrora.OneApp.Lib.UI.Core.Navigation;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Navigation
{
    internal static class NavigationTags
    {
        public static readonly NavigationTag OnboardingTag = new("OnboardingFlow");

        public static readonly NavigationTag VisitTag = new("RemoteAssistance");

        public static readonly NavigationTag EndVisitTag = new("EndRemoteAssistance");

        public static readonly NavigationTag LearnMoreTag = new("LearnMore");

        public static readonly NavigationTag PopupNavigationTag = new("RemoteAssistancePopup");

        /// <summary>
        /// The tag string is the class name FittingRecoveryFacade.
        /// </summary>
        public static readonly NavigationTag RecoveryTag = new(nameof(FittingRecoveryFacade));
    }
}
