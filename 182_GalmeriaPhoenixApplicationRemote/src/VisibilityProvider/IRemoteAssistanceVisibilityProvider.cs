/*
 * Exposes whether remote assistance is currently visible.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.VisibilityProvider;

public interface IRemoteAssistanceVisibilityProvider
{
    bool IsVisible { get; }
}
