using System.Collections.Concurrent;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using static Galmeria.Phoenix.ApplicationService.LoggingService.LoggingExtension;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemSessionStorage
{
    /// <summary>
    /// Implementation of repository for IMC REM sessions customized with concurrent dictionary.
    /// </summary>
    /// <typeparam name="T">The type of an session.</typeparam>
    /// <seealso cref="IRemSessionStorage{T}" />
    /// <seealso cref="ILoggable" />
    public class RemSessionStorageBase<T> : ILoggable, IRemSessionStorage<T> where T : class, ISession
    {
        /// <summary>
        /// The map is concurrent, so sessions can be set, read and removed from different threads
        /// without outside locking.
        /// </summary>
        private readonly ConcurrentDictionary<string, T> remSessionStorageDictionary;

        /// <summary>
        /// Gets or sets the logging properties.
        /// </summary>
        public ILogging? Logging { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RemSessionStorageBase{T}" /> class.
        /// </summary>
        /// <param name="logging">The logging object.</param>
        public RemSessionStorageBase(ILogging logging)
        {
            Logging = logging;
            remSessionStorageDictionary = new ConcurrentDictionary<string, T>();
        }

        /// <summary>
        /// Sets the IMC REM session.
        /// </summary>
        /// <param name="newSession">The IMC REM session.</param>
        public void SetSession(T newSession)
        {
            // A null or empty id is rejected by IsValid and the session is not stored.
            string sessionId = newSession.SessionId!;
            if (!IsValid(sessionId))
            {
                this.Log().Warn($"RemSessionStorage.{nameof(SetSession)}: Action ignored. Invalid session id: {sessionId}");
                return;
            }

            // Storing under an unknown id only logs a warning. The session is still added by the
            // upsert below.
            if (!remSessionStorageDictionary.ContainsKey(sessionId))
            {
                this.Log().Warn($"RemSessionStorage.{nameof(SetSession)}: Unknown session id: {sessionId}");
            }

            // The upsert replaces any session already stored under the same id. The last writer
            // wins.
            remSessionStorageDictionary.AddOrUpdate(sessionId, newSession, (k, v) => newSession);
        }

        /// <summary>
        /// Gets the IMC REM session by session id.
        /// </summary>
        /// <param name="remSessionId">The IMC REM session identifier.</param>
        /// <returns>IMC REM session.</returns>
        public T? GetSession(string remSessionId)
        {
            if (!IsValid(remSessionId))
            {
                this.Log().Warn($"RemSessionStorage.{nameof(GetSession)} ignored. Invalid session id: {remSessionId}");
                return null;
            }

            // A missing id logs a warning and returns null, the same result as an invalid id.
            if (!remSessionStorageDictionary.TryGetValue(remSessionId, out T? operationSession))
            {
                this.Log().Warn($"RemSessionStorage.{nameof(GetSession)}: Session id: {remSessionId} doesn't exist");
            }

            return operationSession;
        }

        /// <summary>
        /// Deletes the IMC REM session by session id.
        /// </summary>
        /// <param name="remSessionId">The IMC REM session identifier.</param>
        public void DeleteSession(string remSessionId)
        {
            if (!IsValid(remSessionId))
            {
                this.Log().Warn($"RemSessionStorage.{nameof(DeleteSession)}: Action ignored. Invalid session id: {remSessionId}");
                return;
            }

            if (!remSessionStorageDictionary.TryRemove(remSessionId, out _))
            {
                this.Log().Warn($"RemSessionStorage.{nameof(DeleteSession)}: Session id: {remSessionId} was not removed. Probably it didn't exist at all");
            }

        }

        /// <summary>
        /// Gets all stored session ids.
        /// </summary>
        /// <returns>Collection of session ids.</returns>
        public string[] GetSessionIds()
        {
            // This is a snapshot taken at call time. Sessions added or removed later are not
            // reflected in it.
            return remSessionStorageDictionary.Keys.ToArray();
        }

        private bool IsValid(string sessionId)
        {
            return !string.IsNullOrEmpty(sessionId);
        }
    }
}
