using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Provides temporary session management capabilities which can be utilized
    /// across different hearing instrument related modules
    /// </summary>
    [Export(typeof(ITemporarySessionManager), IsSingleton = true)]
    public class TemporarySessionManager : ITemporarySessionManager, ILoggable
    {
        /// <summary>
        /// Logging property
        /// </summary>
        public ILogging Logging => logging?.Value;

        /// <summary>
        /// Used as a concurrent set; the byte value is never read.
        /// </summary>
        private readonly ConcurrentDictionary<TemporarySessionId, byte> temporarySessions = new ConcurrentDictionary<TemporarySessionId, byte>();
        /// <summary>
        /// 1 while a temporary session holds the medium connection, else 0; changed only through
        /// Interlocked.
        /// </summary>
        private int temporarySessionOwnsMedium;

        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IEventAggregator> eventAggregator;
        private readonly Lazy<ISessionManager> sessionManager;

        private readonly Lazy<ILogging<TemporarySessionManager>> logging = null;

        /// <summary>
        /// Constructor that initializes lazy constructions of various dependecies
        /// </summary>
        /// <param name="fittingSupport">Fitting support provider</param>
        /// <param name="sessionManager">Session manager</param>
        /// <param name="eventAggregator">Event aggregator</param>
        /// <param name="logging">Logging frameworks tracer</param>
        [ImportingConstructor]
        public TemporarySessionManager(
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISessionManager> sessionManager,
            Lazy<IEventAggregator> eventAggregator,
            [Instance(IsOptional = true)] Lazy<ILogging<TemporarySessionManager>> logging = null)
        {
            this.logging = logging;
            this.fittingSupport = fittingSupport;
            this.sessionManager = sessionManager;
            this.eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Method to initiate temporary sessions.
        /// </summary>
        /// <param name="owner">Owner of the temporary session</param>
        /// <param name="transferMediumConnection">Transfers medium connection such as USB adapter to this temp session</param>
        /// <param name="explicitSourceSessionId">Explicit session id to derive data from</param>
        /// <returns>A token id referring to the temporary session for closing it later.</returns>
        /// <example>
        /// var session = this.temporarySessionManager.StartTemporarySession();
        /// session.TechnicalMeasurementManager.GetTechnicalMeasurementDescription(output, session, fittingSide);  
        /// session.TechnicalMeasurementManager.DoTechnicalMeasurement(output, session, fittingSide);  
        /// session.TechnicalMeasurementManager.GetTechnicalMeasurementDescription(input, session, fittingSide);  
        /// session.TechnicalMeasurementManager.DoTechnicalMeasurement(input, session, fittingSide);  
        /// this.temporarySessionManager.CloseTemporarySession(sessionId);
        /// </example>
        /// <exception cref="ArgumentException">
        /// Throws when the owner of the temporary session is null.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// Throws if attempting to start a temporary session with a medium connection before closing the previous temporary session that held the medium connection.
        /// </exception>
        public TemporarySessionId StartTemporarySession(TemporarySessionOwner owner, bool transferMediumConnection = false, string explicitSourceSessionId = null)
        {
            if (owner == null)
            {
                throw new ArgumentException("Owner can not be empty");
            }

            // Atomically claims the medium; a second claim before the first holder closes throws.
            // Sessions without the medium skip this check.
            if (transferMediumConnection && Interlocked.Exchange(ref temporarySessionOwnsMedium, 1) == 1)
            {
                throw new InvalidOperationException("Attempt to create new temporary session with medium connection before closing previous temporary session.");
            }

            // A new GUID plus the owner name, so two sessions of the same owner never share an id.
            var newSessionId = Guid.NewGuid() + "/" + owner.Name;
            // Without an explicit source, data is copied from the current fitting session.
            var derivedSessionId = explicitSourceSessionId ?? this.fittingSupport.Value.SessionId;
            
            this.Log().Debug(FormattableString.Invariant($"Started temporary session Id = {newSessionId}. Data copied from session = {derivedSessionId}"));
            
            try
            {
                // Data must be copied before the medium is moved, so the new session exists when it
                // receives the connection.
                this.sessionManager.Value.CopySessionData(derivedSessionId, newSessionId);

                if (transferMediumConnection)
                {
                    // Moves the connection from the source session to the new one; closing moves it
                    // back to the current fitting session.
                    this.sessionManager.Value.TransferMediumConnection(newSessionId, derivedSessionId);
                }
            }
            catch
            {
                if (transferMediumConnection)
                {
                    Interlocked.Exchange(ref temporarySessionOwnsMedium, 0);
                }

                throw;
            }

            var sessionId = new TemporarySessionId(owner, newSessionId, transferMediumConnection);
            // The session is added before the started event is published, so handlers already see
            // it as active.
            this.temporarySessions.TryAdd(sessionId, 0);
            eventAggregator.Value.Publish(new TemporarySessionStartedEvent { Id = sessionId });
            return sessionId;
        }

        /// <summary>
        /// Method to close a temporary session.
        /// </summary>
        /// <param name="id">Id of the temporary session that is to be closed.</param>
        /// <exception cref="ArgumentException">Thrown when the id is null.</exception>
        public void CloseTemporarySession(TemporarySessionId id)
        {
            if (id == null)
            {
                throw new ArgumentException("Id can not be null");
            }

            this.Log().Debug(FormattableString.Invariant($"Closing temporary session id = {id.SessionId}. HasMediumConnnection = {id.HasMediumConnection}"));
            // Only a session still registered is closed; a second close of the same id only logs a
            // warning.
            if (this.temporarySessions.TryRemove(id, out var _))
            {
                if (id.HasMediumConnection)
                {
                    // The medium goes back to the current fitting session, which may differ from
                    // the session it was taken from.
                    var mediumConnectionTargetSessionId = this.fittingSupport.Value.SessionId;

                    try
                    {
                        this.sessionManager.Value.TransferMediumConnection(mediumConnectionTargetSessionId, id.SessionId);
                    }
                    finally
                    {
                        // The medium flag is released once the attempt to hand the connection back has ended.
                        Interlocked.Exchange(ref this.temporarySessionOwnsMedium, 0);
                    }
                }

                this.sessionManager.Value.CloseSession(id.SessionId);
                this.eventAggregator.Value.Publish(new TemporarySessionEndedEvent { Id = id });
            }
            else
            {
                this.Log().Warn("Attempt to close temporary session that doesn't exist. Owner id = {0}, Session Id = {1}", id.Owner.Name, id.SessionId);
            }
        }

        /// <summary>
        /// Property referring to the id(s) of the temporary session.
        /// </summary>
        public IEnumerable<TemporarySessionId> ActiveTemporarySessions => this.temporarySessions.Keys;

        /// <summary>
        /// Get each open temporary session keyed on its owner.
        /// </summary>
        /// <param name="sessionOwners">The list of owners to key on</param>
        /// <returns>A list of temporary session per owner</returns>
        public IEnumerable<string> GetActiveSessionIds(IEnumerable<TemporarySessionOwner> sessionOwners)
        {
            // Returns the ids of active sessions whose owner is in the list.
            var activeSessions = this.temporarySessions
                .Keys
                .Where(c => sessionOwners.Contains(c.Owner))
                .Select(i => i.SessionId)
                .ToArray();

            // With no match, the current fitting session id is returned, so the result is never
            // empty.
            return activeSessions.Length > 0
                ? activeSessions
                : new[] { this.fittingSupport.Value.SessionId };

        }

        /// <summary>
        /// Returns first available sessionId or default session id.
        /// </summary>
        /// <param name="sessionOwners">The list of owners to key on</param>
        /// <returns>A single temporary session id</returns>
        public string GetFirstActiveSession(IEnumerable<TemporarySessionOwner> sessionOwners)
        {
            // Cannot throw on an empty result, since the fallback always supplies one id.
            return GetActiveSessionIds(sessionOwners).First();
        }

        /// <summary>
        /// Returns the id of the session that owns the mediums connection
        /// </summary>
        public string SessionThatOwnsMediumConnection => this.temporarySessions.Keys.FirstOrDefault(k => k.HasMediumConnection)?.SessionId ?? this.fittingSupport.Value.SessionId;


        /// <summary>
        /// Returns first available sessionId or default session id.
        /// </summary>
        /// <param name="sessionOwners">The list of owners to key on</param>
        /// <returns>A single temporary session id</returns>
        public string GetFirstActiveSession(params TemporarySessionOwner[] sessionOwners)
        {
            return GetActiveSessionIds(sessionOwners).First();
        }

        /// <summary>
        /// Helper method that returns whether the given id matches that of an existing temporary session.
        /// </summary>
        /// <param name="token">Id of the temporary session</param>
        /// <returns>True if the given id matches that of an existing temporary session, else false.</returns>
        public bool IsActiveSession(TemporarySessionId token)
        {
            // A null token is reported as inactive instead of throwing.
            return token == null ? false : this.temporarySessions.ContainsKey(token);
        }

        /// <summary>
        /// Method to copy session data standard measurement
        /// </summary>
        /// <param name="source">Source where to copy session entity from</param>
        /// <param name="target">Target where the data should be created</param>
        public void CopyData(string source, string target)
        {
            // Empty strings are rejected the same way as null.
            if (string.IsNullOrEmpty(source))
            {
                throw new ArgumentNullException("source");
            }

            if (string.IsNullOrEmpty(target))
            {
                throw new ArgumentNullException("target");
            }

            this.sessionManager.Value.CopySessionData(source, target);
        }

        /// <summary>
        /// Same argument checks as CopyData, but copies through CopyEusSessionData.
        /// </summary>
        public void CopyEusData(string source, string target)
        {
            if (string.IsNullOrEmpty(source))
            {
                throw new ArgumentNullException("source");
            }

            if (string.IsNullOrEmpty(target))
            {
                throw new ArgumentNullException("target");
            }

            sessionManager.Value.CopyEusSessionData(source, target);
        }
    }
}
