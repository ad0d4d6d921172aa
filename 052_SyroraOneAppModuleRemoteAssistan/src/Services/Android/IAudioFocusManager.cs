/*
 * Declares an audio-focus request that reports whether focus was granted.
 */
namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Android;

internal interface IAudioFocusManager
{
    bool RequestFocus();
}
