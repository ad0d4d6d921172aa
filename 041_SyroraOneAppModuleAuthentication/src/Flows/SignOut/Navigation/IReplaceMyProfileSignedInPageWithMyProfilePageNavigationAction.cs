using Syrora.OneApp.Lib.UI.Core.Navigation;

namespace Syrora.OneApp.Module.Authentication.Core.Flows.SignOut.Navigation;

/// <summary>
/// Puts the signed-out profile page in place of the signed-in one (the UI part does it on the page stack).
/// </summary>
public interface IReplaceMyProfileSignedInPageWithMyProfilePageNavigationAction : INavigationActionAsync
{
}
