/*
 * Stores, reads and removes a per-fitting-session ConnectSession object held under the
 * "ConnectSession" key of the session's TemporaryData. Each write method opens a write transaction
 * from the lazily resolved session storage, changes TemporaryData and commits before the
 * transaction is disposed. If a transaction cannot be obtained, the write methods throw
 * InvalidOperationException. Reads go through GetSessionForRead, so they need no transaction.
 * Create overwrites any existing connect session, Ensure keeps an existing one, and Remove stores
 * null, after which TryGetConnectSession reports false.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    [Export(typeof(IConnectSessionSupport), IsSingleton = true)]
    public class ConnectSessionSupport : IConnectSessionSupport, ILoggable
    {
        /// <summary>
        /// Lazy, so the storage is resolved on first use rather than when this singleton is
        /// constructed.
        /// </summary>
        private readonly Lazy<ISessionStorage> sessionStorage;

        [ImportingConstructor]
        public ConnectSessionSupport(Lazy<ISessionStorage> sessionStorage,
            [Instance(IsOptional = true)] ILogging<ConnectSessionSupport> logging = null)
        {
            this.sessionStorage = sessionStorage;
            this.Logging = logging;
        }

        /// <inheritdoc />
        public ILogging Logging { get; private set; }

        /// <inheritdoc />
        public void CreateConnectSession(string fittingSessionId, ConnectScenario connectScenario = ConnectScenario.Default)
        {
            ISessionDataTransaction transaction;
            bool result = sessionStorage.Value.TryGetSessionForWrite(fittingSessionId, out transaction);
            if(!result)
            {
                throw new InvalidOperationException("CreateConnectSession - could not get fitting session for write.");
            }

            using(transaction)
            {
                if(transaction.Session.TemporaryData == null)
                {
                    transaction.Session.TemporaryData = new GenericSystemData();
                }

                ConnectSession connectSession = new ConnectSession
                {
                    ConnectScenario = connectScenario
                };

                // Only a commit inside the using block keeps the new value; it must come before
                // the transaction is disposed.
                transaction.Session.TemporaryData.SetBinauralValue(connectSession, "ConnectSession");
                transaction.Commit();
            }

            this.Log().Debug($"Connect session created: {nameof(connectScenario)} = '{connectScenario}', {nameof(fittingSessionId)} = '{fittingSessionId}'.");
        }

        /// <inheritdoc />
        public void EnsureConnectSessionCreated(string fittingSessionId)
        {
            ISessionDataTransaction transaction;
            bool result = sessionStorage.Value.TryGetSessionForWrite(fittingSessionId, out transaction);
            if(!result)
            {
                throw new InvalidOperationException("EnsureConnectSessionCreated - could not get fitting session for write.");
            }

            using(transaction)
            {
                // As in CreateConnectSession, temporary data may be absent on a fresh session, so
                // it is created here before use.
                if(transaction.Session.TemporaryData == null)
                {
                    transaction.Session.TemporaryData = new GenericSystemData();
                }

                // The cast throws InvalidCastException if another type is stored under this key.
                ConnectSession connectSession = (ConnectSession)transaction.Session.TemporaryData.GetBinauralValue("ConnectSession");
                if(connectSession != null)
                {
                    this.Log().Debug("EnsureConnectSessionCreated - connect session already exists.");
                    // Returns inside the using block, so the transaction is disposed without
                    // Commit being called.
                    return;
                }

                // A default-constructed session, so ConnectScenario keeps its type default rather
                // than a caller's value.
                connectSession = new ConnectSession();

                transaction.Session.TemporaryData.SetBinauralValue(connectSession, "ConnectSession");
                transaction.Commit();
                this.Log().Debug("EnsureConnectSessionCreated - default connect session created.");
            }
        }

        /// <inheritdoc />
        public void RemoveConnectSession(string fittingSessionId)
        {
            ISessionDataTransaction transaction;
            bool result = sessionStorage.Value.TryGetSessionForWrite(fittingSessionId, out transaction);
            if(!result)
            {
                throw new InvalidOperationException("RemoveConnectSession - could not get fitting session for write.");
            }

            using(transaction)
            {
                transaction.Session.TemporaryData.SetBinauralValue(null, "ConnectSession");
                transaction.Commit();
            }

            this.Log().Debug("Connect session for " + nameof(fittingSessionId) + " = '" + fittingSessionId + "' removed.");
        }

        /// <inheritdoc />
        public bool TryGetConnectSession(string fittingSessionId, out ConnectSession connectSession)
        {
            connectSession = null;
            SessionData session = sessionStorage.Value.GetSessionForRead(fittingSessionId);
            if(session == null)
            {
                throw new InvalidOperationException("TryGetConnectSession - could not get fitting session for read.");
            }

            // The null-conditional covers a session whose TemporaryData was never created.
            connectSession = (ConnectSession)session.TemporaryData?.GetBinauralValue("ConnectSession");
            if(connectSession == null)
            {
                this.Log().Debug("Could not get ConnectSession from TemporaryData. FittingSessionId = " + fittingSessionId);
                return false;
            }

            return true;
        }
    }
}
