/*
 * Reports LE Audio streaming as supported when the support controller confirms the "hi_state"
 * service at the minimum version 2.0 held in the static field.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equalizer.Streaming;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Streaming;

internal sealed class LeAudioStreamingManager(IUtlSupportController utlSupportController)
    : ILeAudioStreamingManager
{
    public bool IsSupported()
    {
        return utlSupportController.ServiceSupported("hi_state", MinimumHiStateServiceVersion);
    }

    private static readonly Version MinimumHiStateServiceVersion = new(2, 0);
}
