/*
 * Video library that was logged; the explicit 2 matches the implicit numbering, so no value is
 * skipped.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging.Events;

public enum VideoLibraryUsed
{
    SupportedLibraryNotFound,
    WebView2,
    WindowsMediaPlayer = 2
}
