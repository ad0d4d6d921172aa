/*
 * Exposes the current remote assistance toggle state.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.Toggle;

public interface IRemoteAssistanceToggle
{
    RemoteAssistanceToggleState State { get; }
}
