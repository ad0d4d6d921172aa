/*
 * Opens and closes the Learn More page. Both calls use the same LearnMoreTag navigation stack.
 */
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.RemoteAssistance.Core.Navigation;
using Syrora.OneApp.Module.RemoteAssistance.Core.ViewModels;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Flows.LearnMore;

public sealed class LearnMoreFlow : ILearnMoreFlow
{
    private readonly INavigationService _navigationService;

    public LearnMoreFlow(INavigationService navigationService)
    {
        _navigationService = navigationService;
    }

    public Task StartAsync()
    {
        // CloseAsync goes back on this same tag, so the two calls pair up as one push and one pop.
        return _navigationService.NavigateToAsync<LearnMoreViewModel>(NavigationTags.LearnMoreTag);
    }

    public Task CloseAsync()
    {
        return _navigationService.GoBackAsync(NavigationTags.LearnMoreTag);
    }
}
