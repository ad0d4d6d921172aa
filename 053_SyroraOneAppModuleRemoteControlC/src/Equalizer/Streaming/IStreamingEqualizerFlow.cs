/*
 * Cleanable streaming equalizer flow whose start needs a StreamingEqualizerViewModelInput; it can
 * then show learn-more content or go back.
 */
using Syrora.OneApp.Module.RemoteControl.Core.Common;

namespace Syrora.OneApp.Module.RemoteControl.Core.Equalizer.Streaming
{
    public interface IStreamingEqualizerFlow : ICleanableFlow
    {
        Task StartAsync(StreamingEqualizerViewModelInput viewModelInput);
        Task ShowLearnMoreAsync();
        Task GoBackAsync();
    }
}
