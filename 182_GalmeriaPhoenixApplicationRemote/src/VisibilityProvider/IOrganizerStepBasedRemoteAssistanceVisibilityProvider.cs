/*
 * Decides remote assistance visibility for a given organizer step, passed as string.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.VisibilityProvider;

public interface IOrganizerStepBasedRemoteAssistanceVisibilityProvider
{
    bool IsVisible(string organizerStep);
}
