namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemSessionStorage
{
    /// <summary>
    /// Defines a storage for any number of RemSessions that have a unique sessionId each.
    /// </summary>
    /// <typeparam name="TRemSessionType"></typeparam>
    public interface IRemSessionStorage<TRemSessionType>
    {
        /// <summary>
        /// Stores a RemSession.
        /// </summary>
        /// <param name="newSession">New RemSession</param>
        void SetSession(TRemSessionType newSession);

        /// <summary>
        /// Returns a RemSession.
        /// </summary>
        /// <param name="remSessionId">Session Id</param>
        /// <returns>ImcSession that matches the Id or throws an ArgumentOutOfRangeException.</returns>
        TRemSessionType GetSession(string remSessionId);

        /// <summary>
        /// Returns the ids of the stored RemSessions.
        /// </summary>
        /// <returns>An array with the ids.</returns>
        string[] GetSessionIds();

        /// <summary>
        /// Deletes a RemSession.
        /// </summary>
        /// <param name="remSessionId">Session Id</param>
        void DeleteSession(string remSessionId);
    }
}
