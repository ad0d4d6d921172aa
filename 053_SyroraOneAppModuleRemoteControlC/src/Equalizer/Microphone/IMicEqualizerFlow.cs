/*
 * Cleanable microphone equalizer flow that can start, show learn-more content and go back.
 */
using Syrora.OneApp.Module.RemoteControl.Core.Common;

namespace Syrora.OneApp.Module.RemoteControl.Core.Equalizer.Microphone
{
    public interface IMicEqualizerFlow : ICleanableFlow
    {
        Task StartAsync();
        Task ShowLearnMoreAsync();
        Task GoBackAsync();
    }
}
