/*
 * Pushes the Auracast container page under its own navigation tag and goes back by that tag.
 * CleanupAsync makes the same GoBackAsync call, not the RemovePagesAsync call that the join flow
 * uses.
 */
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.RemoteControl.Core.Common;

namespace Syrora.OneApp.Module.RemoteControl.Core.Auracast;

public sealed class AuracastStateFlow : IAuracastStateFlow, ICleanableFlow
{
    private readonly INavigationService _navigationService;
    private readonly NavigationTag _tag = new("AuracastStateFlow");

    public AuracastStateFlow(INavigationService navigationService)
    {
        _navigationService = navigationService;
    }

    public Task StartAsync()
    {
        return _navigationService.NavigateToAsync<ContainerViewModel>(_tag, true);
    }

    public Task GoBackAsync()
    {
        return _navigationService.GoBackAsync(_tag);
    }

    public Task CleanupAsync()
    {
        return _navigationService.GoBackAsync(_tag);
    }
}
