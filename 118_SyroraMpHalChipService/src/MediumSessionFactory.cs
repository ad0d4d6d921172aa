/*
 * Builds one MediumSession per call for the session container. The factory keeps the session state
 * factory, the communication error filtration and the logger provider, and hands the same three
 * collaborators to every session it creates, so sessions differ only by their id and session data.
 */
using System;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.ChipService
{
    internal class MediumSessionFactory : IMediumSessionFactory
    {
        private readonly ISessionStateFactory sessionStateFactory;
        private readonly ILoggerProvider loggerProvider;
        private readonly ICommunicationErrorFiltration communicationErrorFiltration;

        public MediumSessionFactory(ISessionStateFactory sessionStateFactory, ICommunicationErrorFiltration communicationErrorFiltration, ILoggerProvider loggerProvider)
        {
            // Only the state factory is required; the filtration and logger provider are stored as
            // received, null included, and passed on unchanged.
            this.sessionStateFactory = sessionStateFactory ?? throw new ArgumentNullException(nameof(sessionStateFactory));
            this.communicationErrorFiltration = communicationErrorFiltration;
            this.loggerProvider = loggerProvider;
        }

        /// <summary>
        /// Create a new session for given id and data.
        /// </summary>
        /// <param name="sessionId">Medium session id</param>
        /// <param name="sessionData">Medium session data</param>
        /// <returns>Created medium session</returns>
        public IMediumSession CreateSession(string sessionId, SessionData sessionData)
        {
            // A new object is built on every call with no caching, so a duplicate id is caught by
            // the container's TryAdd, not here.
            return new MediumSession(sessionId, sessionData, sessionStateFactory, communicationErrorFiltration, loggerProvider);
        }
    }
}
