/*
 * Keeps sessions in a thread-safe dictionary keyed by session id and hands out copies, never the
 * stored objects. A caller reads a session with GetSession, changes the copy and writes it back
 * with SetSession; others do not see the change until then. Every method that takes an id rejects
 * a null or empty one with a warning. Duplicates and missing ids also just log a warning and carry
 * on.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    using System;
    using System.Collections.Concurrent;
    using System.Linq;
    using ApplicationService.LoggingService;

    /// <summary>
    /// The new() constraint lets CreateSession build an empty session, and ISession supplies
    /// SessionId and Copy.
    /// </summary>
    public class RemSessionStorage<T> : ILoggable, IRemSessionStorage<T>
        where T : class, ISession, new()
    {
        private readonly ConcurrentDictionary<string, T> remSessionStorageDictionary;

        public ILogging Logging { get; }

        public RemSessionStorage(ILogging logging = null)
        {
            this.Logging = logging;
            this.remSessionStorageDictionary = new ConcurrentDictionary<string, T>();
        }

        public void CreateSession(string remSessionId)
        {
            if (!IsValid(remSessionId))
            {
                this.Log().Warn("RemSessionStorage.CreateSession: Action ignored. Invalid session id: {0}", remSessionId);
                return;
            }

            var emptySession = new T { SessionId = remSessionId };

            // TryAdd keeps the existing session on a duplicate id, so creating a session twice
            // does not reset it.
            if (!this.remSessionStorageDictionary.TryAdd(remSessionId, emptySession))
            {
                this.Log().Warn("RemSessionStorage.CreateSession: Session: {0} is already created. Request to create new session is ignored", remSessionId);
            }
        }

        public void SetSession(T newSession)
        {
            var remSessionId = newSession.SessionId;

            if (!IsValid(remSessionId))
            {
                this.Log().Warn("RemSessionStorage.SetSession: Action ignored. Invalid session id: {0}", remSessionId);
                return;
            }

            // An unknown id only draws a warning; the session is still stored below. SetSession
            // can therefore add a session that CreateSession never made.
            if (!this.remSessionStorageDictionary.ContainsKey(remSessionId))
            {
                this.Log().Warn("RemSessionStorage.SetSession: Unknown session id: {0}", remSessionId);
            }

            this.remSessionStorageDictionary[remSessionId] = newSession;
        }

        public T GetSession(string remSessionId)
        {
            if (!IsValid(remSessionId))
            {
                this.Log().Warn("RemSessionStorage.GetSession ignored. Invalid session id: {0}", remSessionId);
                return null;
            }

            if (!this.remSessionStorageDictionary.TryGetValue(remSessionId, out var session))
            {
                this.Log().Warn("RemSessionStorage.GetSession: Session id: {0} doesn't exist", remSessionId);
            }

            // For a missing id the session stays null and null is returned. Otherwise the caller
            // gets a copy, and the cast yields null if Copy returns a different type.
            return session?.Copy() as T;
        }

        public void DeleteSession(string remSessionId)
        {
            if (!IsValid(remSessionId))
            {
                this.Log().Warn("RemSessionStorage.DeleteSession: Action ignored. Invalid session id: {0}", remSessionId);
                return;
            }

            if (!this.remSessionStorageDictionary.TryRemove(remSessionId, out _))
            {
                this.Log().Warn("RemSessionStorage.DeleteSession: Session id: {0} was not removed. Probably it didn't exist at all", remSessionId);
            }
        }

        public string[] GetSessionIds()
        {
            // Returns a snapshot of the keys; sessions added or removed later do not change the
            // returned array.
            return this.remSessionStorageDictionary.Keys.ToArray();
        }

        private bool IsValid(string sessionId)
        {
            return !string.IsNullOrEmpty(sessionId);
        }
    }
}
