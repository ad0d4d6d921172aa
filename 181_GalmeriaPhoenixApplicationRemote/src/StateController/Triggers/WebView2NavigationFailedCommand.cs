/*
 * Trigger with no data; in AudioVideoSelectionState it leads to ErrorState with an Error result.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.Triggers
{
    internal class WebView2NavigationFailedCommand
    {
    }
}
