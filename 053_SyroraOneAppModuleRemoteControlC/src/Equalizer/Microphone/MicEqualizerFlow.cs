/*
 * Moves between the microphone equaliser page and its instruction page under one NavigationTag
 * built from the class name. Back navigation and CleanupAsync therefore act on the pages pushed
 * with that tag.
 */
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.RemoteControl.Core.Common;

namespace Syrora.OneApp.Module.RemoteControl.Core.Equalizer.Microphone;

internal sealed class MicEqualizerFlow : IMicEqualizerFlow, ICleanableFlow
{
    private readonly INavigationService _navigationService;
    private readonly NavigationTag _tag = new(nameof(MicEqualizerFlow));

    public MicEqualizerFlow(INavigationService navigationService)
    {
        _navigationService = navigationService;
    }

    public Task StartAsync()
    {
        return _navigationService.NavigateToAsync<MicEqualizerViewModel>(_tag, true);
    }

    public Task ShowLearnMoreAsync()
    {
        return _navigationService.NavigateToAsync<MicEqualizerInstructionViewModel>(_tag, true);
    }

    public Task GoBackAsync()
    {
        return _navigationService.GoBackAsync(_tag);
    }

    /// <summary>
    /// Removes the pages registered under this flow's tag.
    /// </summary>
    public Task CleanupAsync()
    {
        return _navigationService.RemovePagesAsync(_tag);
    }
}
