using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.MpHal.ChipService
{
    /// <summary>
    ///     Implementation of <see cref="IMediumSessionContainer" />. To be used form scoped context only.
    /// </summary>
    internal class MediumSessionContainer : IMediumSessionContainer
    {
        /// <summary>
        /// Every session added here is also handed the shared medium map below, so sessions that
        /// use the same medium see the same entries.
        /// </summary>
        private readonly IMediumSessionFactory mediumSessionFactory;
        /// <summary>
        /// Keyed by session id. A duplicate id is rejected by CreateSession instead of replacing
        /// the live session.
        /// </summary>
        private readonly ConcurrentDictionary<string, IMediumSession> sessions = new ConcurrentDictionary<string, IMediumSession>();
        /// <summary>
        /// Shared by all sessions in this container. It is passed to each session when a medium is
        /// assigned or released, so the sessions can coordinate on a shared medium.
        /// </summary>
        private readonly ConcurrentDictionary<MediumKey, string> mediums = new ConcurrentDictionary<MediumKey, string>();

        internal MediumSessionContainer(IMediumSessionFactory mediumSessionFactory)
        {
            this.mediumSessionFactory = mediumSessionFactory ?? throw new ArgumentNullException(nameof(mediumSessionFactory));
        }

        /// <summary>
        ///     Create a new session for given id and data.
        /// </summary>
        /// <param name="sessionId">Medium session id</param>
        /// <param name="sessionData">Medium session data</param>
        public void CreateSession(string sessionId, SessionData sessionData)
        {
            var session = this.mediumSessionFactory.CreateSession(sessionId, sessionData);
            // The session is built before the uniqueness check. On a duplicate id the new instance
            // is dropped without being released and the existing session stays in place.
            if (!this.sessions.TryAdd(sessionId, session))
            {
                // This is a misalignment between server state and client state.
                // Hi Configurator client handles concurrency previously. Hence we don't allow this case.
                throw new ArgumentException("A medium session with same medium session id already exists.", nameof(sessionId));
            }
        }

        /// <summary>
        ///     Update medium session with given medium connection string
        /// </summary>
        /// <param name="sessionId">Medium session id</param>
        /// <param name="mediumConnectionString">Medium connection string</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>A task that represents the asynchronous open operation.</returns>
        public Task AssignMediumAsync(string sessionId, string mediumConnectionString, CancellationToken cancellationToken)
        {
            var session = this.GetSession(sessionId);
            // This throws OperationCanceledException through GetSession when the id is unknown,
            // before any medium work starts.
            return session.AssignMediumAsync(mediumConnectionString, mediums, cancellationToken);
        }

        /// <summary>
        ///     Release channel for given medium session.
        /// </summary>
        /// <param name="sessionId">Medium session id</param>
        /// <returns>A task that represents the asynchronous close operation.</returns>
        public Task CloseSessionAsync(string sessionId)
        {
            // The session is removed before its medium is released. A concurrent GetSession for
            // the same id fails at once, even while the release is still running.
            if (sessions.TryRemove(sessionId, out var session))
            {
                return session.ReleaseMediumAsync(mediums);
            }

            // Closing an unknown or already closed id does nothing, so repeated close calls are
            // harmless.
            return Task.CompletedTask;
        }

        /// <summary>
        ///     Try to get session for given medium session id.
        /// </summary>
        /// <param name="sessionId">Medium session id</param>
        /// <returns>Medium session corresponding to id</returns>
        /// <exception cref="OperationCanceledException">Thrown when required session cannot be found</exception>
        public IMediumSession GetSession(string sessionId)
        {
            if (!sessions.TryGetValue(sessionId, out var session))
            {
                // The message lists every live session id, which helps trace a mismatch between
                // client and server state.
                throw new OperationCanceledException(@$"No session found for id {sessionId}. Available sessions: {string.Join(", ", sessions.Keys)}");
            }

            return session;
        }
    }
}
