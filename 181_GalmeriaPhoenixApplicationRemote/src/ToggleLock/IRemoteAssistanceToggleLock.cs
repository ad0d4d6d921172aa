/*
 * Lock with Initialize and Cleanup calls that exposes whether it is held.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.ToggleLock;

public interface IRemoteAssistanceToggleLock
{
    void Initialize();
    void Cleanup();
    bool IsLocked { get; }
}
