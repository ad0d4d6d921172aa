/*
 * Exposes a read-only string SessionId that identifies a session.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemSessionStorage
{
    public interface ISession
    {
        string SessionId { get; }
    }
}
