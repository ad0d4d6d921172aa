using Syrora.OneApp.Lib.UI.Core.Navigation;

namespace Syrora.OneApp.Module.Authentication.Core.Flows.Shared.Navigation;

/// <summary>
/// Goes back to the signed-out profile page (the UI part does it on the page stack).
/// </summary>
public interface IGoBackToMyProfilePageNavigationAction : INavigationActionAsync
{
}
