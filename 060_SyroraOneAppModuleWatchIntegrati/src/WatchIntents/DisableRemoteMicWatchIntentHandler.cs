/*
 * Stops the remote microphone when the watch asks, and does nothing if it is already inactive.
 */
using Syrora.OneApp.Lib.MobileDevice.Contracts.RemoteMicrophone;
using Syrora.OneApp.Lib.WatchIntegration.Contracts;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.WatchIntegration.Core.WatchIntents;

public sealed class DisableRemoteMicWatchIntentHandler : WatchIntentHandlerBase<DisableRemoteMicRequest>
{
    private IRemoteMicrophoneManager remoteMicrophoneManager;

    public DisableRemoteMicWatchIntentHandler(IRemoteMicrophoneManager remoteMicrophoneManager)
    {
        this.remoteMicrophoneManager = remoteMicrophoneManager;
    }

    protected override Task Handle(DisableRemoteMicRequest requestData)
    {
        // Stop is called only while IsActive is true, so a repeated request is a no-op; the call
        // is synchronous and a completed task is returned.
        if (this.remoteMicrophoneManager.IsActive)
        {
            this.remoteMicrophoneManager.Stop();
        }
        return Task.CompletedTask;
    }
}
