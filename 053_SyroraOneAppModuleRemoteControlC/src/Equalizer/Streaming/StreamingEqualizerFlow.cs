/*
 * Drives navigation for the streaming equalizer. It opens the equalizer page with its input, opens
 * the instruction page, goes back, and removes pages on cleanup. Every call passes the same tag to
 * the navigation service.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.RemoteControl.Core.Common;
using JetBrains.Annotations;

namespace Syrora.OneApp.Module.RemoteControl.Core.Equalizer.Streaming;

[UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
internal sealed class StreamingEqualizerFlow : IStreamingEqualizerFlow, ICleanableFlow
{
    private INavigationService NavigationService { get; }
    private readonly NavigationTag _tag;

    public StreamingEqualizerFlow(INavigationService navigationService)
    {
        NavigationService = navigationService;
        // The tag is built from the class name. CleanupAsync removes pages by this tag, so it
        // affects only the navigation done under it.
        _tag = new NavigationTag(GetType().Name);
    }

    public Task StartAsync(StreamingEqualizerViewModelInput viewModelInput)
    {
        return NavigationService.NavigateToAsync<StreamingEqualizerViewModel, StreamingEqualizerViewModelInput>(
            _tag, viewModelInput);
    }

    public Task ShowLearnMoreAsync()
    {
        return NavigationService.NavigateToAsync<StreamingEqualizerInstructionViewModel>(_tag, true);
    }

    public Task GoBackAsync()
    {
        return NavigationService.GoBackAsync(_tag);
    }

    public Task CleanupAsync()
    {
        return NavigationService.RemovePagesAsync(_tag);
    }
}
