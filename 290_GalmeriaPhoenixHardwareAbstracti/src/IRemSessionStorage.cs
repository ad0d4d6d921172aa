/*
 * Stores sessions of a caller-chosen type keyed by a string id, with operations to create,
 * replace, fetch, list and delete them.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    public interface IRemSessionStorage<TRemSessionType>
    {
        void CreateSession(string remSessionId);
        void SetSession(TRemSessionType newSession);
        TRemSessionType GetSession(string remSessionId);
        string[] GetSessionIds();
        void DeleteSession(string remSessionId);
    }
}
