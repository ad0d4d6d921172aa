/*
 * Declares a single call that queues audio-focus request work.
 */
namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Android;

internal interface IAudioFocusRequestService
{
    void EnqueueWork();
}
